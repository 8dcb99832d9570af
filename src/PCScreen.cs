/*
 * Plays scripted text on a TextMeshPro screen when used: the success script, after invoking onUse,
 * if bActivated is set, otherwise the fail script. Each entry is either a command or a line of
 * text.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PCScreen : UsableObject
{
    public int MaxLines = 8;
    public UnityEvent onTrigger;
    public TextMeshPro text;
    public string[] FailSequence;
    public string[] SucessSequence;
    void Start()
    {
        text.text = "";
    }

    public override void Use()
    {
        // A new use cancels a script that is still running.
        StopAllCoroutines();

        if (!bActivated)
        {
            StartCoroutine(ShowSequence(FailSequence));
        }
        else
        {
            onUse.Invoke();
            StartCoroutine(ShowSequence(SucessSequence));
        }
    }

    IEnumerator ShowSequence(string[] _sequence)
    {
        for (int i = 0; i < _sequence.Length; i++)
        {
            // Everything after the first five characters is parsed as seconds to wait, so
            // "#wait2.5" waits 2.5 seconds.
            if (_sequence[i].Contains("#wait"))
            {
                print(float.Parse(_sequence[i].Substring(5)));
                yield return new WaitForSeconds(float.Parse(_sequence[i].Substring(5)));
            }
            else if(_sequence[i].Contains("#slowtype"))
            {
                // Text after the first nine characters is typed one character every 0.4 seconds.
                yield return SlowType(_sequence[i].Substring(9), 0.4f);
            }
            else
            {
                switch (_sequence[i])
                {
                    case "#trigger":
                        onTrigger.Invoke();
                        break;
                    case "#clear":
                        text.text = "";
                        break;
                    default:
                        text.text += _sequence[i];
                        text.text += '\n';
                        break;
                }

                // Keeps at most MaxLines lines: with MaxLines 8, nine newline-ended lines split
                // into ten parts, so the oldest line is dropped; one line goes per entry.
                if (text.text.Split('\n').Length > MaxLines + 1)
                {
                    text.text = text.text.Substring(text.text.IndexOf('\n') + 1);
                }

                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    IEnumerator SlowType(string _msg, float _interval)
    {
        for (int i = 0; i < _msg.Length; i++)
        {
            text.text += _msg[i].ToString();
            yield return new WaitForSeconds(_interval);
        }
        text.text += '\n';
    }
}
