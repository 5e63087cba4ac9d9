/*
 * Static helpers with no shared state: regular-expression input checks, a salted SHA-1 hash, date
 * and time strings, digit and whitespace trimming, console dumps, conversion of DynamoDB Documents
 * into AttributeValue maps, "r,g,b" colour parsing and a visual-tree search for the nearest Grid.
 * Each method stands alone and can be called in any order.
 */
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Centurion_v1._0
{
    public class Tools
    {
        public static string TestString()
        {
            return "Output Tools-Script Test";
        }

        public static bool IsEven(int number)
        {
            return number % 2 == 0;
        }

        public static bool IsOdd(int number)
        {
            return number % 2 != 0;
        }

        /// <summary>
        /// Appends salt to text, hashes the UTF-8 bytes with SHA-1 and returns the 20-byte digest
        /// as a 28-character Base64 string, so equal text and salt always give equal output.
        /// </summary>
        public static string OneWayHash(string text, string salt)
        {
            SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
            byte[] dataBytes = Encoding.UTF8.GetBytes(text + salt);
            byte[] resultBytes = sha.ComputeHash(dataBytes);
            sha.Clear();
            return Convert.ToBase64String(resultBytes);
        }

        public static bool CheckUsernameValidity(string username)
        {
            // Needs at least one character, all ASCII letters or digits, so an empty name, a space
            // or an accented letter fails.
            Regex regex = new Regex(@"^[a-zA-Z0-9]+$"); // Allow only letters and numbers

            if (regex.IsMatch(username))
            {
                return true;
            }

            return false;
        }

        public static bool CheckPasswordValidity(string password)
        {
            // The lookaheads demand a digit, a lowercase letter, an uppercase letter and a
            // character that is neither a word character nor whitespace, and the final character
            // must not be whitespace; "Abc1!" passes, "abc1!" fails.
            Regex regex = new Regex(@"^(?=.*[0-9])(?=.*[a-z])(?=.*[A-Z])(?=.*[^\w\s]).*[^\s]$"); // Allow special characters, uppercase, lowercase, numbers and prohibit space

            if (regex.IsMatch(password))
            {
                return true;
            }

            return false;
        }

        public static bool CheckDangerousSymbols(string inputString)
        {
            // True only when every character is in this set of ASCII letters, digits, space and
            // listed punctuation; an empty string fails because of the plus quantifier.
            Regex regex = new Regex(@"^[a-zA-Z0-9+\-*/=""%(!,.?#:;\\@' ()]+$"); // This regex is quite narrowed and thus filters out also some cyrilic and other special characters which are technically not risky

            if (regex.IsMatch(inputString))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ignores its argument; with CheckReturnTrue it gives a fixed answer with the same
        /// signature as the Check methods above.
        /// </summary>
        public static bool CheckReturnFalse(string variable)
        {
            return false;
        }

        public static bool CheckReturnTrue(string variable)
        {
            return true;
        }

        public static string TodaysDate()
        {
            DateTime date_todays = DateTime.Today;

            // In a .NET format string "/" stands for the current culture's date separator, so the
            // text differs between culture settings.
            string output = date_todays.ToString("dd/MM/yyyy");

            return output;
        }

        public static string CurrentTime()
        {
            DateTime timeAndDate = DateTime.Now;

            string output = timeAndDate.ToString("HH:mm dd/MM/yyyy");

            return output;
        }

        public static string PreciseTime()
        {
            DateTime timeAndDate = DateTime.Now;

            string output = timeAndDate.ToString("dd/MM/yyyy HH:mm:ss");

            return output;
        }

        public static int ThisYear()
        {
            DateTime today = DateTime.Today;

            int year = today.Year;

            return year;
        }

        public static string RemoveString(string input, string stringToRemove)
        {
            string stringWithReplacment = input.Replace(stringToRemove, string.Empty);

            return stringWithReplacment;
        }

        public static long RemoveFirstDigits(long number, int count)
        {
            string numberStr = number.ToString();

            // Counts characters of the decimal text, minus sign included: 12345 with count 2 gives
            // 345, 10005 with count 1 gives 5 as leading zeros vanish, and a count at or above the
            // length gives 0.
            if (numberStr.Length <= count)
            {
                return 0; // Or any default value you prefer, if the number has less digits than count
            }

            numberStr = numberStr.Substring(count);
            return long.Parse(numberStr);
        }

        public static int RemoveLastDigits(long number, int count)
        {
            string numberStr = number.ToString();
            if (numberStr.Length <= count)
            {
                return 0; // Or any default value you prefer, if the number has less digits than count
            }
            int newLength = numberStr.Length - count;
            numberStr = numberStr.Substring(0, newLength);
            // The remainder is parsed as int, so 123456 with count 2 gives 1234, but a remainder
            // above int.MaxValue, such as eleven digits left, throws OverflowException.
            return int.Parse(numberStr);
        }

        public static string RemoveWhiteSpace(string input)
        {
            return new string(input.ToCharArray()
                .Where(c => !Char.IsWhiteSpace(c))
                .ToArray());
        }

        public static string GetFirstWords(string input, int number)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }
            // Splitting on spaces, tabs and line breaks and dropping empty pieces turns "  a
            // b\tc" with number 2 into "a b"; a number above the word count returns all words,
            // zero or less an empty string.
            string[] words = input.Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join(" ", words.Take(number));
        }

        public static void OutputListIntoConsole(List<string> list)
        {

            int index = 1;

            foreach (var item in list)
            {
                Console.WriteLine($"{index.ToString()}) {item.ToString()}");
                index = index + 1;

            }
        }

        public static void OutputDoubleDictionaryIntoConsole(Dictionary<string, Dictionary<string, string>> inputDictionary)
        {
            foreach (var row in inputDictionary)
            {
                Console.WriteLine($"Row with primary key {row.Key}:");

                foreach (var entry in row.Value)
                {
                    Console.WriteLine($"  {entry.Key}: {entry.Value}");
                }
            }
        }
        public static List<AttributeValue> ConvertDocumentListToAVList(List<Document> documents)
        {
            var attributeValues = documents.Select(document =>
            {
                var attributes = new Dictionary<string, AttributeValue>();
                // Each attribute is read with AsString and stored as a string AttributeValue,
                // giving one map per document in input order.
                foreach (var name in document.GetAttributeNames())
                {
                    attributes[name] = new AttributeValue { S = document[name].AsString() };
                }
                return new AttributeValue { M = attributes };
            }).ToList();
            return attributeValues;
        }

        public static Color TranslateColorFromString(string itemValue)
        {
            string[] rgbValues = itemValue.Split(',');
            Color color = new Color();

            // Needs exactly three comma-separated integers, with spaces allowed by int.TryParse as
            // in "215, 85, 85"; anything else gives opaque white. The byte casts wrap values over
            // 255, so 300 becomes 44.
            if (rgbValues.Length == 3 && int.TryParse(rgbValues[0], out int r) && int.TryParse(rgbValues[1], out int g) && int.TryParse(rgbValues[2], out int b))
            {
                color = Color.FromRgb((byte)r, (byte)g, (byte)b);
            }
            else
            {
                color = Color.FromRgb(255, 255, 255);
            }

            return color;

        }


        public static void PrintConsoleMessage()
        {
            Console.WriteLine("Test");
        }

        public static Grid FindParentGrid(DependencyObject child)
        {
            // Starts at the parent, so a Grid passed in is never returned itself; the walk climbs
            // to the first Grid or the root and returns null if none is found.
            DependencyObject parent = VisualTreeHelper.GetParent(child);

            while (parent != null && !(parent is Grid))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as Grid;
        }





    }
}
