/*
 * Formats typed digits into a phone number of the form (ddd) ddd-dddd inside a TextMeshPro input
 * field. Validate edits the text and caret through its ref parameters: it refuses non-digits,
 * appends each digit with whatever punctuation is due at the current length, and moves the caret
 * past what it wrote.
 */
using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            // Refusing returns '\0' before text or pos are touched.
            if (ch < 48 || ch > 57) // Checking whenever is a number or not
            {
                return '\0';
            }

            // Every i up to the length sets pos, so the caret ends at the value of case min(len,
            // 13); only the case whose i equals the length appends. At 14 or more characters
            // nothing is appended.
            for (int i = 0, len = text.Length; i < len + 1; i++) // Cycling through string just until last potential character
            {
                switch (i)
                {
                    // Empty text plus '5' becomes "(5" with caret 2; case 1 adds the digit after a
                    // lone "(".
                    case 0:
                        if (i == len)
                        {
                            text = '(' + ch.ToString();
                        }

                        pos = 2;
                        break;
                    case 1:
                        if (i == len)
                        {
                            text += ch.ToString();
                        }

                        pos = 2;
                        break;
                    case 2:
                        if (i == len)
                        {
                            text += ch.ToString();
                        }

                        pos = 3;
                        break;
                    // "(55" plus '5' becomes "(555) " with caret 6.
                    case 3:
                        if (i == len)
                        {
                            text += ch.ToString() + ") ";
                        }

                        pos = 6;
                        break;
                    // Lengths 4 and 5 arise when the closing ") " is partly deleted; "(555" plus
                    // '1' becomes "(555) 1", and "(555)" plus '1' gives the same.
                    case 4:
                        if (i == len)
                        {
                            text += ") " + ch.ToString();
                        }

                        pos = 7;
                        break;
                    case 5:
                        if (i == len)
                        {
                            text += ' ' + ch.ToString();
                        }

                        pos = 7;
                        break;
                    // From length 6 on, plain digits are appended until the dash is due.
                    case 6:
                        if (i == len)
                        {
                            text += ch.ToString();
                        }
                        pos = 7;
                        break;
                    case 7:
                        if (i == len)
                        {
                            text += ch.ToString();
                        }

                        pos = 8;
                        break;
                    // "(555) 12" plus '3' becomes "(555) 123-" with caret 10; case 9 restores a
                    // deleted dash the same way.
                    case 8:
                        if (i == len)
                        {
                            text += ch.ToString() + '-';
                        }
                        pos = 10;
                        break;
                    case 9:
                        if (i == len)
                        {
                            text += '-' + ch.ToString();
                        }
                        pos = 11;
                        break;

                    case 10:
                        if (i == len)
                        {
                            text += ch.ToString();
                        }
                        pos = 11;
                        break;
                    case 11:
                        if (i == len)
                        {
                            text += ch.ToString();
                        }
                        pos = 12;
                        break;
                    case 12:
                        if (i == len)
                        {
                            text += ch.ToString();
                        }
                        pos = 13;
                        break;
                    // The 14th character completes "(555) 123-4567" with caret 14.
                    case 13:
                        if (i == len)
                        {
                            text += ch.ToString();
                        }
                        pos = 14;
                        break;
                    default:
                        break;
                }
            }

            return ch;
        }
    }
}
