using System.Collections.Generic;
using System.Threading.Tasks;
using PC8824.Model;

namespace PC8824.Utils
{
    /// <summary>
    /// Dials a feature code such as "F27" by pressing the phone's keys one by one.
    /// </summary>
    public class AutoCallUtils
    {
        private readonly List<DigitButton> buttons = new List<DigitButton>();

        /// <summary>
        /// Takes the keys of the code; false when a character has no key.
        /// </summary>
        public bool CharToDigButtons(string code)
        {
            buttons.Clear();
            foreach (char c in code)
            {
                switch (c)
                {
                    case 'F':
                    case 'f':
                        buttons.Add(DigitButton.function);
                        break;
                    case '#':
                        buttons.Add(DigitButton.jing);
                        break;
                    case '*':
                        buttons.Add(DigitButton.star);
                        break;
                    case '0':
                        buttons.Add(DigitButton.zero);
                        break;
                    case >= '1' and <= '9':
                        buttons.Add(DigitButton.one + (c - '1'));
                        break;
                    default:
                        buttons.Clear();
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Presses the accepted keys, delayMs apart.
        /// </summary>
        public async void DialNumber(int delayMs)
        {
            foreach (DigitButton button in buttons)
            {
                MainWindow.model.DigitButtonPressDeal(button);
                await Task.Delay(delayMs);
            }
        }
    }
}
