// Stand-in for the maker's framework: small parsing, text box and threading helpers.
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    public static class CyBasic
    {
        public static bool IsASCIIHexDigit(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
        }

        /// <summary>
        /// Shows the hint in grey over the box while it is empty and not focused.
        /// </summary>
        public static void SetCueText(TextBox box, string cue)
        {
            if (box.Controls.Count == 0)
            {
                Label hint = new Label();
                hint.ForeColor = System.Drawing.SystemColors.GrayText;
                hint.BackColor = box.BackColor;
                hint.AutoSize = true;
                hint.Location = new System.Drawing.Point(1, 1);
                hint.Click += delegate { box.Focus(); };
                box.Controls.Add(hint);
                EventHandler update = delegate { hint.Visible = box.Text.Length == 0 && !box.Focused; };
                box.TextChanged += update;
                box.GotFocus += update;
                box.LostFocus += update;
            }
            Label label = (Label)box.Controls[0];
            label.Text = cue;
            label.Visible = box.Text.Length == 0 && !box.Focused;
        }

        /// <summary>A whole byte: "0x" and hex digits, or decimal digits, nothing else.</summary>
        public static bool ParseByteStrict(string text, out byte value)
        {
            ulong number;
            bool ok = ParseUnsignedLongStrict(text, out number) && number <= byte.MaxValue;
            value = ok ? (byte)number : (byte)0;
            return ok;
        }

        /// <summary>A whole unsigned number: "0x" and hex digits, or decimal digits, nothing else.</summary>
        public static bool ParseUnsignedLongStrict(string text, out ulong value)
        {
            value = 0;
            if (String.IsNullOrEmpty(text))
            {
                return false;
            }
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                string digits = text.Substring(2);
                foreach (char c in digits)
                {
                    if (!IsASCIIHexDigit(c))
                    {
                        return false;
                    }
                }
                return digits.Length > 0 && UInt64.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
            }
            foreach (char c in text)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return UInt64.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>Like ParseUnsignedLongStrict, for a 32-bit value.</summary>
        public static bool ParseUnsignedInteger(string text, out uint value)
        {
            ulong number;
            bool ok = ParseUnsignedLongStrict(text, out number) && number <= uint.MaxValue;
            value = ok ? (uint)number : 0;
            return ok;
        }

        /// <summary>A background thread that formats and parses with the invariant culture.</summary>
        public static Thread CreateThreadWithInvariantCulture(ParameterizedThreadStart start)
        {
            Thread thread = new Thread(start);
            thread.CurrentCulture = CultureInfo.InvariantCulture;
            thread.CurrentUICulture = CultureInfo.InvariantCulture;
            thread.IsBackground = true;
            return thread;
        }
    }
}
