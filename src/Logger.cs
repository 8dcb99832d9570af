/*
 * Gathers timestamped messages in one static list shared by all callers. The messages are also
 * printed when the Logger component had printActive set.
 */
using System.Collections.Generic;
using UnityEngine;

public class Logger : MonoBehaviour
{
    [SerializeField]
    private bool printActive = true;
    [SerializeField]
    private static List<string> Logs = new List<string>();
    private static bool bAlwaysPrint = false;

    private void Start()
    {
        // Start replaces the list and so drops any entries added before it ran; the print flag is
        // also static, so the last Logger to start sets it.
        Logs = new List<string>();
        bAlwaysPrint = printActive;
    }

    public static void addLog(GameObject author, string msg)
    {
        // An entry looks like "12.5 : Guard - spotted".
        string entry = Time.time + " : " + author.name + " - " + msg;
        Logs.Add(entry);

        if (bAlwaysPrint)
        {
            print(entry);
        }
    }

}
