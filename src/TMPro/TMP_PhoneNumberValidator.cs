/*
 * Formats typed digits into the layout (123) 456-7890 as the user types, and rejects any non-digit
 * by returning the null character. Validate only appends: it checks the current text length, adds
 * the digit together with any bracket, space or hyphen due at that point, and moves the caret past
 * what was added.
 */
using System;
using UnityEngine;


namespace TMPro
{
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");
            // Returning (char)0 leaves text and pos unchanged.
            if (ch < '0' || ch > '9') return (char)0;

            int length = text.Length;
            // Only the case equal to the current length changes text. pos is overwritten on each
            // pass, so its final value comes from that case. Once text reaches 14 characters, no
            // case matches the length, text stays as it is, and pos ends at 14.
            for (int i = 0; i <= length; i++)
            {
                switch (i)
                {
                    case 0:
                        if (i == length)
                            text = "(" + ch;
                        pos = 2;
                        break;
                    case 1:
                        if (i == length)
                            text += ch;
                        pos = 2;
                        break;
                    case 2:
                        if (i == length)
                            text += ch;
                        pos = 3;
                        break;
                    case 3:
                        // The third area-code digit closes the bracket: "(12" plus '3' becomes
                        // "(123) " with the caret at 6.
                        if (i == length)
                            text += ch + ") ";
                        pos = 6;
                        break;
                    case 4:
                        // Handles text with the bracket removed, such as "(123", by adding the
                        // separator before the digit.
                        if (i == length)
                            text += ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        if (i == length)
                            text += " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        if (i == length)
                            text += ch;
                        pos = 7;
                        break;
                    case 7:
                        if (i == length)
                            text += ch;
                        pos = 8;
                        break;
                    case 8:
                        // The third digit of the middle group adds the hyphen: "(123) 45" plus '6'
                        // gives "(123) 456-" with the caret at 10.
                        if (i == length)
                            text += ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == length)
                            text += "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        if (i == length)
                            text += ch;
                        pos = 11;
                        break;
                    case 11:
                        if (i == length)
                            text += ch;
                        pos = 12;
                        break;
                    case 12:
                        if (i == length)
                            text += ch;
                        pos = 13;
                        break;
                    case 13:
                        if (i == length)
                            text += ch;
                        pos = 14;
                        break;
                }
            }
            return ch;
        }
    }
}
