/*
 * Drives a chat view's message list, text input, send button and icon pop-up. Init must run before
 * use: it stores the send callback and chat type, and initialises the child icon panel with
 * OnIconSelected. OnIconSelected appends the picked icon to the input as a bracketed token.
 * Sending trims the text to ChatManager.CHAT_LENGTH, counting wide characters as two, hands it to
 * the callback and closes the icon panel if it is open. Refresh passes a message list to
 * ChatItemList together with the stored chat type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class ChatInfoController : LMonoBehaviour
    {
        private const string GUI_PATH = "ChatInfoPanel";

        ChatItemList itemListCtr;
        ChatIconPanelController iconList;
        UIInput input;
        UIButton sendBtn;

        SystemDelegate.StringDelegate OnSendClick;

        ChatType chatType;

        public ChatInfoController(LSharpBehavior lsb) : base(lsb)
        {
            itemListCtr = LSharpHelper.GetLSharp<ChatItemList>(mBehavior.GetCtrl("ItemList"));
            iconList = LSharpHelper.GetLSharp<ChatIconPanelController>(mBehavior.GetCtrl("IconPanel"));
            input = mBehavior.GetUIInput("Input");
            sendBtn = mBehavior.GetBtn("SendBtn");

            BJLanguageTextPair label = mBehavior.GetTextPair("Input_Label");
            label.Replace("world_chat_1");

            EventDelegate.Add(mBehavior.GetBtn("EmojiBtn").onClick, OnEmojiBtnClick);
            EventDelegate.Add(sendBtn.onClick, OnSendBtnClick);

            UILabel label2 = mBehavior.GetLabel("SendBtn_Label");
            label2.text = LanguageTool.GetText("chat_send");

            UIHelper.SetDeepGray(input.label);
            UIHelper.SetGreenBtnLabel(label2);
        }

        public void Init(GameObject iconListBro, SystemDelegate.StringDelegate onSendClick, ChatType type)
        {
            OnSendClick = onSendClick;
            chatType = type;
            // The icon panel is placed next to iconListBro and opens on the tab that fits
            // chatType.
            iconList.Init(iconListBro, OnIconSelected, chatType, null);
        }

        public void Refresh(List<ChatInfo> chatInfoList)
        {
            itemListCtr.Refresh(chatInfoList, chatType);
        }


        public void InputActive(bool active)
        {
            input.gameObject.SetActive(active);
            sendBtn.gameObject.SetActive(active);
        }

        public void ClearInput()
        {
            input.value = string.Empty;
        }

        private void OnEmojiBtnClick()
        {
            iconList.Toggle();
        }

        /// <summary>
        /// 字数判断
        /// </summary>
        void OnSendBtnClick()
        {
            string inputValue = input.value;
            string cutString = string.Empty;
            if (string.IsNullOrEmpty(inputValue))
            {
                return;
            }
            // Each character outside the range 0x00 to 0xFF becomes two asterisks so it counts as
            // two units; for example, "你好a" becomes a string of length 5.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"[^\x00-\xff]");
            string str = regex.Replace(input.value, "**");
            if (str.Length > ChatManager.CHAT_LENGTH)
            {
                // When over the limit, the original text, not the counted copy, is cut to
                // CHAT_LENGTH units from the start.
                cutString = CutByteString(input.value, 0, ChatManager.CHAT_LENGTH);
            }
            else
            {
                cutString = input.value;
            }

            if (OnSendClick != null)
            {
                // The input is not cleared here; ClearInput does that separately.
                OnSendClick(cutString);
            }
            if (iconList.gameObject.activeInHierarchy)
            {
                iconList.Toggle();
            }
        }

        /// <summary>
        /// 截取len长度的字符串（从0开始截取）
        /// </summary>
        /// <param name="str"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static string CutByteString(string str, int len)
        {
            // Returns the longest prefix of str whose width fits in len, counting characters above
            // code 255 as two units and others as one.
            string cutString = string.Empty;
            if (string.IsNullOrEmpty(str))
            {
                return cutString;
            }

            //文本长度,一个字节等于 8 位.
            int byteCount = System.Text.Encoding.Default.GetByteCount(str);
            //字符长度,一个字符可能包含一个或几个字节.
            int strCount = str.Length;
            //要读取的字长
            int readLen = 0;
            //要截取的字符串长度
            int byteLen = 0;

            //标识截止位置
            if (byteCount > len)
            {
                for (int i = 0; i < strCount; i++)
                {
                    if (System.Convert.ToInt32(str.ToCharArray()[i]) > 255)
                    {
                        readLen += 2;
                    }
                    else
                    {
                        readLen++;
                    }
                    // For example, take "ab" followed by two wide characters with len 3: the width
                    // runs 1, 2, 4, so the wide character that crosses 3 is dropped and "ab" is
                    // returned.
                    if (readLen > len)
                    {
                        byteLen = i;
                        break;
                    }
                    else if (readLen == len)
                    {
                        byteLen = i + 1;
                        break;
                    }
                }
                if (byteLen >= 0)
                {
                    cutString = str.Substring(0, byteLen);
                }
            }
            else
            {
                cutString = str;
            }
            return cutString;
        }

        /// <summary>
        /// 截取startIndex索引往后的len长度的字符串
        /// </summary>
        /// <param name="str"></param>
        /// <param name="startIndex"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static string CutByteString(string str, int startIndex, int len)
        {
            // Returns the part of str starting at width position startIndex with up to len width
            // units, using the same one-or-two counting. A startIndex of 0 delegates to the
            // two-argument overload, and a start at or past the byte count returns an empty
            // string.
            string cutString = string.Empty;
            if (string.IsNullOrEmpty(str))
            {
                return cutString;
            }

            //文本长度,一个字节等于 8 位.
            int byteCount = System.Text.Encoding.Default.GetByteCount(str);
            //字符长度,一个字符可能包含一个或几个字节.
            int strCount = str.Length;
            //要读取的字长
            int readLen = 0;
            int readLen1 = 0;
            int start = 0;
            int end = startIndex + len;//要截取的字符串长度
            int byteLen = 0;
            if (startIndex == 0)
            {
                return CutByteString(str, len);
            }
            else if (startIndex >= byteCount)
            {
                return cutString;
            }


            // Finds the first character at or after startIndex units. If a wide character
            // straddles startIndex, it is included and end is pulled back by one unit.
            for (int i = 0; i < strCount; i++)
            {
                if (System.Convert.ToInt32(str.ToCharArray()[i]) > 255)
                    readLen += 2;
                else
                    readLen++;
                if (readLen > startIndex)
                {
                    start = i;
                    end = startIndex + len - 1;
                    break;
                }
                else if (readLen == startIndex)
                {
                    start = i + 1;
                    break;
                }
            }

            if (startIndex + len <= byteCount)
            {
                // This second pass finds the character index where the width reaches end, then
                // subtracts start to get a length. For example, with "a", a wide character and
                // "b", startIndex 1 and len 2: start is 1, end 3 is reached at index 1, so the
                // length is 2 minus 1 and the wide character is returned.
                for (int i = 0; i < strCount; i++)
                {
                    if (System.Convert.ToInt32(str.ToCharArray()[i]) > 255)
                        readLen1 += 2;
                    else
                        readLen1++;
                    if (readLen1 > end)
                    {
                        byteLen = i;
                        break;
                    }
                    else if (readLen1 == end)
                    {
                        byteLen = i + 1;
                        break;
                    }
                }
                byteLen -= start;
            }
            else if (startIndex + len > byteCount)
            {
                // When the range runs past the byte count, everything from start to the end of the
                // string is returned.
                byteLen = strCount - start;
            }

            if (byteLen >= 0)
            {
                cutString = str.Substring(start, byteLen);
            }
            return cutString;
        }


        void OnIconSelected(string spriteName)
        {
            // The limit is checked before appending, so the token is added whenever the text is
            // still shorter than characterLimit.
            if (input.value.Length < input.characterLimit)
                input.value += string.Format("[{0}]", spriteName);
        }
    }
}
