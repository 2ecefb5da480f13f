/*
 * Four implicit values 0 to 3 passed to MobileSDKInterface.CallHelpShift.
 */
using UnityEngine;

public enum HelpShiftType
{
	helpButton,
	reportIssueButton,
	faqSectionButton,
	singleFaqButton
}
