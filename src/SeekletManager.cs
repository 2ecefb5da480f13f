/*
 * Serves string values set in the inspector as name/value pairs. Awake copies the pairs into a
 * dictionary, and the getters look values up by name, with two fixed names for the crypt sign and
 * the crypt key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SeekletManager : MonoBehaviour
{
    private const string CRYPT_SIGN_NAME = "cryptSign";
    private const string CRYPT_SIGN_KEY = "cryptKey";
    private static SeekletManager instance_;

    public SeekletPair[] ysArray = new SeekletPair[0];

    private Dictionary<string, string> ysMap = new Dictionary<string, string>();

    private void Awake()
    {
        // A second instance logs an error but still replaces the first.
        if (instance_)
        {
            Debug.LogError("Constructor twice!!!");
        }

        instance_ = this;

        // When names repeat, the later pair's value wins.
        foreach (SeekletPair pair in ysArray)
        {
            ysMap[pair.keyName] = pair.value;
        }
    }

    public static SeekletManager GetInstance()
    {
        return instance_;
    }

    public string GetCryptSign()
    {
        // The dictionary indexer throws KeyNotFoundException when the name was never configured.
        return ysMap[CRYPT_SIGN_NAME];
    }

    public string GetCryptKey()
    {
        return ysMap[CRYPT_SIGN_KEY];
    }

    public string GetKey(string keyName)
    {
        return ysMap[keyName];
    }

    [Serializable]
    public class SeekletPair
    {
        public string keyName;
        public string value;
    }
}
