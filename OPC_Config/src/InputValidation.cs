/*
 * Filters key presses for a numeric WinForms TextBox from a KeyPress handler. Numeric lets digits
 * and control keys through unchanged, but swallows '.', ',', '+' and '-' after rewriting the text
 * itself: either separator appends the culture's decimal separator once, minus prefixes a single
 * '-' and plus strips every '-'. Each rewrite moves the caret to the end, so further typing goes
 * after the edited text. All other characters are marked handled and never reach the box.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace OPC_Config
{
    public static class InputValidation
    {
        /// <summary>
        /// Read once, from the culture of whichever thread first touches this class, so the
        /// separator becomes ',' under a German-style culture and '.' under an English one.
        /// </summary>
        static readonly string decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

        public static void Numeric(TextBox textBox, KeyPressEventArgs e)
        {
            if (IsNumericInput(e) || IsControl(e))
            {
                if (IsCommaOrFullstop(e))
                {
                    SetDecimalSeparator(textBox);
                    // Handled stops the raw key, so typing '.' into "12" gives "12," under a comma
                    // culture instead of "12.".
                    e.Handled = true;
                }
                else if (IsPlusOrMinus(e))
                {

                    if (IsMinus(e))
                    {
                        MakeInputNegative(textBox);
                    }
                    else
                    {
                        MakeInputPositive(textBox);
                    }
                    e.Handled = true;
                }
            }
            else
            {
                e.Handled = true;
            }
        } 

        public static void SetDecimalSeparator(TextBox textBox)
        {
            // Only one separator is allowed, and a second press is swallowed with no change. The
            // separator is always appended at the end, not at the caret.
            if (!textBox.Text.Contains(decimalSeparator))
            {
                textBox.Text += decimalSeparator;
                SetCursorToEnd(textBox);
            }
        }

        public static void MakeInputPositive(TextBox textBox)
        {
            textBox.Text = textBox.Text.Replace("-", string.Empty);
            SetCursorToEnd(textBox);
        }

        public static void MakeInputNegative(TextBox textBox)
        {
            if (!textBox.Text.Contains("-"))
            {
                textBox.Text = "-" + textBox.Text;
                SetCursorToEnd(textBox);
            }
        }

        public static void SetCursorToEnd(TextBox textBox)
        {
            textBox.SelectionStart = textBox.Text.Length;
        }

        public static bool IsDigit(KeyPressEventArgs e) // https://stackoverflow.com/questions/463299/how-do-i-make-a-textbox-that-only-accepts-numbers
        {
            return char.IsDigit(e.KeyChar);
        }

        public static bool IsNumericInput(KeyPressEventArgs e)
        {
            if (IsDigit(e) || IsCommaOrFullstop(e) || IsPlusOrMinus(e))
            {
                return true;
            }
            return false;
        }

        public static bool IsControl(KeyPressEventArgs e)
        {
            return char.IsControl(e.KeyChar);
        }

        public static bool IsCommaOrFullstop(KeyPressEventArgs e)
        {
            if (e.KeyChar == '.' || e.KeyChar == ',')
            {
                return true;
            }
            return false;
        }

        public static bool IsMinus(KeyPressEventArgs e)
        {
            if (e.KeyChar != '-')
            {
                return false;
            }
            return true;
        }

        public static bool IsPlus(KeyPressEventArgs e)
        {
            if (e.KeyChar != '+')
            {
                return false;
            }
            return true;
        }

        public static bool IsPlusOrMinus(KeyPressEventArgs e)
        {
            if (IsPlus(e) || IsMinus(e))
            {
                return true;
            }
            return false;
        }
    }
}
