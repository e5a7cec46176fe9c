/*
 * Provides the helpers the request code relies on: AES encryption of request text and decryption
 * of returned tokens, both keyed by an activation code, and an appended trace log. It also holds a
 * small hand-written JSON parser yielding nested dictionaries, lists and strings, and a flattener
 * that turns that structure into a two-column Key/Value DataTable. gettoken chains Decrypt with
 * removal of NUL padding. updateCheck decides from a status file's timestamp whether to upgrade,
 * and runautoupgrade writes and starts a batch file that runs an updater and then the named
 * application.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using static SystemClass.MessageClass;
using System.Data;

namespace TellaRio
{
    public class UtilityManager
    {
        /// <summary>
        /// AES with 128-bit blocks, ECB mode and PKCS7 padding, keyed by the UTF-8 bytes of token,
        /// returned as Base64. Example: a 20-byte request pads to 32 cipher bytes, which encode to
        /// 44 Base64 characters.
        /// </summary>
        public string EnCrypt(string text, string token)
        {
            // Assigning Key overrides the KeySize of 128. RijndaelManaged accepts a 16, 24 or 32
            // byte key and throws CryptographicException for other lengths, so the token's UTF-8
            // length decides both validity and key size.
            ICryptoTransform encryptor = new RijndaelManaged
            {
                BlockSize = 128,
                KeySize = 128,
                Padding = PaddingMode.PKCS7,
                Mode = CipherMode.ECB,
                Key = Encoding.UTF8.GetBytes(token)
            }.CreateEncryptor();
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            cryptoStream.Write(bytes, 0, bytes.Length);
            // FlushFinalBlock writes the last padded block; without it the memory stream would
            // lack the final block.
            cryptoStream.FlushFinalBlock();
            byte[] cipherBytes = memoryStream.ToArray();
            Console.WriteLine("byte :" + cipherBytes[0]);
            return Convert.ToBase64String(cipherBytes);
        }

        /// <summary>
        /// Reverses EnCrypt under the same key rules; cryptText must be valid Base64 or
        /// FromBase64String throws FormatException.
        /// </summary>
        public string Decrypt(string cryptText, string token)
        {
            ICryptoTransform decryptor = new RijndaelManaged
            {
                BlockSize = 128,
                KeySize = 128,
                Padding = PaddingMode.PKCS7,
                Mode = CipherMode.ECB,
                Key = Encoding.UTF8.GetBytes(token)
            }.CreateDecryptor();
            byte[] cipherBytes = Convert.FromBase64String(cryptText);
            // The buffer is sized to the cipher text, which is never shorter than the plaintext.
            // Bytes the read does not fill stay zero and decode as NUL characters, which gettoken
            // strips. Example: 32 cipher bytes carrying 20 plaintext bytes can leave 12 trailing
            // NULs.
            byte[] plainBytes = new byte[cipherBytes.Length];
            new CryptoStream(new MemoryStream(cipherBytes), decryptor, CryptoStreamMode.Read).Read(plainBytes, 0, plainBytes.Length);
            return Encoding.UTF8.GetString(plainBytes);
        }
        /// <summary>
        /// Appends one line with the request name, type, data and local time to Trace.log in the
        /// working directory, opening and closing the file on every call.
        /// </summary>
        public void LogTrace(string RequestName, string Requesttype, string data)
        {

            TextWriterTraceListener t = new TextWriterTraceListener("Trace.log");
            t.WriteLine("Request Name : "+ RequestName + " Request Type :"+ Requesttype + " Data :"+ data + " Datetime :"+ DateTime.Now.ToString());
            t.Close();
        }
        /// <summary>
        /// Flattens a JSON reply into (Key, Value) rows. Nesting is dropped and only leaf keys
        /// remain, so callers match rows by key alone.
        /// </summary>
        public DataTable JsonToTable(string Response)
        {
            DataTable resultTable = new DataTable();
            try
            {
                // Parsing runs before the columns exist, so a parse exception yields a table with
                // no columns or rows, and the callers' row loops then do nothing.
                Dictionary<string, object> resultArray = ParseJSON(Response);

                resultTable.Columns.Add("Key");
                resultTable.Columns.Add("Value");

                if (resultArray.Count > 0)
                {
                    foreach (KeyValuePair<string, object> kvp1 in resultArray)
                    {
                        // Lists are detected by type name. Each list element is cast to a
                        // dictionary, so a list of plain values throws InvalidCastException and
                        // the catch returns only the rows added so far.
                        if (kvp1.Value.GetType().Name.Contains("List"))
                        {
                            foreach (Dictionary<string, object> dict in (List<object>)kvp1.Value)
                            {
                                foreach (KeyValuePair<string, object> kvp2 in dict)
                                {
                                    if (kvp2.Value.GetType().Name.Contains("List"))
                                    {
                                        foreach (Dictionary<string, object> dict1 in (List<object>)kvp2.Value)
                                        {
                                            foreach (KeyValuePair<string, object> kvp3 in dict1)
                                            {
                                                // Lists inside list entries are flattened one level
                                                // further, keeping only their non-list values.
                                                if (kvp3.Value.GetType().Name.Contains("List"))
                                                {
                                                    foreach (Dictionary<string, object> dict2 in (List<object>)kvp3.Value)
                                                    {
                                                        foreach (KeyValuePair<string, object> kvp4 in dict2)
                                                        {
                                                            if (!kvp4.Value.GetType().Name.Contains("List"))
                                                            {
                                                                resultTable.Rows.Add(kvp4.Key, kvp4.Value);
                                                            }
                                                        }
                                                    }

                                                }
                                                else if (kvp3.Value.GetType().Name.Contains("Dictionary"))
                                                {
                                                    // An object nested inside a list entry contributes
                                                    // its own keys directly as rows, without its parent
                                                    // key.
                                                    foreach (KeyValuePair<string, object> kvp5 in (Dictionary<string, object>)kvp3.Value)
                                                    {
                                                        if (kvp5.Value.GetType().Name.Contains("List"))
                                                        {
                                                            // A value list under such a key is joined with
                                                            // single spaces, so ["a","b","c"] becomes "a b c"
                                                            // and an empty list gives an empty string.
                                                            string data = "";
                                                            foreach (object item in (List<object>)kvp5.Value)
                                                            {
                                                                if (data == "")
                                                                {
                                                                    data = item.ToString();
                                                                }
                                                                else
                                                                {
                                                                    data = data + " " + item;
                                                                }
                                                            }
                                                            resultTable.Rows.Add(kvp5.Key, data);
                                                        }
                                                        else
                                                        resultTable.Rows.Add(kvp5.Key, kvp5.Value);
                                                    }

                                                }
                                                else
                                                resultTable.Rows.Add(kvp3.Key, kvp3.Value);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Plain values inside list entries become rows under their
                                        // own key, so several entries repeat the same key in
                                        // order.
                                        resultTable.Rows.Add(kvp2.Key, kvp2.Value);
                                    }

                                }
                            }
                        }
                        else
                        {
                            // Top-level values that are not lists become one row each.
                            resultTable.Rows.Add(kvp1.Key, kvp1.Value);
                        }
                    }
                }
                return resultTable;
            } catch (Exception)
            {
                // Exceptions are not reported, so a caller cannot tell a partial table from a
                // complete one.
                return resultTable;
            }

        }

        // Parse

        public Dictionary<string, object> ParseJSON(string json)
        {
            // Parses from index 0; the end position is discarded because only one top-level object
            // is read.
            int end;
            return ParseJSON(json, 0, out end);
        }

        /// <summary>
        /// Single-pass parser that starts at the { at index start and returns at the matching },
        /// reporting that index through end. Values are strings, nested dictionaries or
        /// List&lt;object&gt;; numbers, true, false and null keep their raw text, so
        /// {"a":12,"b":true} gives a="12" and b="true".
        /// </summary>
        Dictionary<string, object> ParseJSON(string json, int start, out int end)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            bool escbegin = false;
            bool escend = false;
            bool inquotes = false;
            string key = null;
            int cend;
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> child = null;
            List<object> arraylist = null;
            // Matches a backslash, u and four letters or digits, for DecodeString.
            Regex regex = new Regex(@"\\u([0-9a-z]{4})", RegexOptions.IgnoreCase);
            // Counter for naming arrays that have no key.
            int autoKey = 0;
            for (int i = start; i < json.Length; i++)
            {
                char c = json[i];
                // A backslash toggles escape mode. While it is on, the next character is appended
                // without being treated as a quote or delimiter, so a backslash followed by a
                // quote keeps the quote in the text instead of ending the string.
                if (c == '\\') escbegin = !escbegin;
                if (!escbegin)
                {
                    if (c == '"')
                    {
                        // Quotes are not appended; they only switch between string text, where
                        // delimiters and spaces are kept, and structure outside it.
                        inquotes = !inquotes;
                        if (!inquotes && arraylist != null)
                        {
                            // A closed string inside an array is decoded and added as an element
                            // immediately.
                            arraylist.Add(DecodeString(regex, sb.ToString()));
                            sb.Length = 0;
                        }

                        continue;
                    }

                    if (!inquotes)
                    {
                        switch (c)
                        {


                            case '{':
                                // The object's own opening brace is skipped. Any later brace
                                // starts a recursive parse of a child object, stored under the
                                // pending key or appended to the current array.
                                if (i != start)
                                {
                                    child = ParseJSON(json, i, out cend);
                                    if (arraylist != null) arraylist.Add(child);
                                    else
                                    {
                                        dict.Add(key, child);
                                        key = null;
                                    }
                                    // Resuming at the child's closing brace lets the loop's
                                    // increment step past it.
                                    i = cend;
                                }
                                continue;


                            case '}':
                                // On the closing brace, a pending key gets either the open array
                                // or the decoded text as its value before the object is returned.
                                end = i;
                                if (key != null)
                                {
                                    if (arraylist != null) dict.Add(key, arraylist); //if its an array
                                    else dict.Add(key, DecodeString(regex, sb.ToString()));

                                }
                                return dict;


                            case '[':
                                // Starts collecting array elements; the pending key stays reserved
                                // until ] stores the whole list under it.
                                arraylist = new List<object>();
                                continue;


                            case ']':
                                if (key == null)
                                {
                                    // An array with no preceding key, such as a top-level one, is
                                    // stored as array0, array1 and so on.
                                    key = "array" + autoKey;
                                    autoKey++;
                                }
                                if (arraylist != null && sb.Length > 0)
                                {
                                    // A trailing unquoted element, such as the 3 in [1,2,3], is
                                    // added here without escape decoding.
                                    arraylist.Add(sb.ToString());
                                    sb.Length = 0;
                                }
                                dict.Add(key, arraylist);
                                arraylist = null;
                                key = null;
                                continue;


                            case ',':
                                // Outside arrays a comma ends a key/value pair and stores the
                                // decoded text; inside arrays it ends an unquoted element. After a
                                // quoted element or a child object the text is already empty, so
                                // nothing extra is added.
                                if (arraylist == null && key != null)
                                {
                                    dict.Add(key, DecodeString(regex, sb.ToString()));
                                    key = null;
                                    sb.Length = 0;
                                }
                                if (arraylist != null && sb.Length > 0)
                                {
                                    arraylist.Add(sb.ToString());
                                    sb.Length = 0;
                                }
                                continue;

                            case ':':
                                // The text collected so far becomes the key; Dictionary.Add later
                                // throws ArgumentException if the same key occurs twice in one
                                // object.
                                key = DecodeString(regex, sb.ToString());
                                sb.Length = 0;
                                continue;

                            // Whitespace outside strings is dropped, so unquoted values such as
                            // numbers carry no spaces.
                            case ' ':
                            case '\t':
                            case '\r':
                            case '\n':
                                continue;
                        }
                    }
                }

                // Every character not consumed above is appended, including the backslash of an
                // escape, so escapes reach DecodeString intact.
                sb.Append(c);
                // escend records that the character after a backslash has been taken, which ends
                // escape mode before the next character.
                if (escend) escbegin = false;
                if (escbegin)
                    escend = true;
                else
                    escend = false;
            }
            // Input without a closing brace ends here, returning the pairs completed so far; a
            // value still being collected is dropped.
            end = json.Length - 1;
            return dict; //theoretically shouldn't ever get here
        }

        string DecodeString(Regex regex, string str)
        {
            // Converts each backslash-u sequence with four hex digits to its character first, then
            // lets Regex.Unescape resolve the remaining escapes such as a backslash-n. A match
            // with non-hex letters makes Int32.Parse throw FormatException, and a surrogate code
            // point makes ConvertFromUtf32 throw.
            return Regex.Unescape(regex.Replace(str, match => char.ConvertFromUtf32(Int32.Parse(match.Groups[1].Value, NumberStyles.HexNumber))));
        }

        /// <summary>
        /// Turns a Base64 token from a reply into the next activation code by decrypting it with
        /// the current one; a blank token gives an empty string.
        /// </summary>
        public string gettoken(string newToken, string activationCode)
        {
            string newActivationCode = "";
            if (!String.IsNullOrWhiteSpace(newToken))
            {
                newActivationCode = Decrypt(newToken, activationCode);
            }
            // Removes the zero bytes left in Decrypt's fixed-size buffer beyond the plaintext.
            newActivationCode = newActivationCode.Replace("\0", string.Empty);
            return newActivationCode;
        }

        /// <summary>
        /// Runs the upgrade when the status file is missing or its recorded time is more than 10
        /// hours old; otherwise it does nothing.
        /// </summary>
        public void updateCheck(string MID, string TID)
        {
            string appName = AppDomain.CurrentDomain.FriendlyName;
            try
            {
                // The status file sits under the folder of the running assembly and is read as
                // plain text.
                string statusFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\JioMoney\Download\AutoUpgradestatus.exe";
                if (System.IO.File.Exists(statusFile))
                {
                    // Fields are separated by |, and the third must be a date the current culture
                    // can parse. Example: a recorded time 11 hours ago triggers the upgrade, 9
                    // hours ago does not.
                    string[] lines = System.IO.File.ReadAllText(statusFile).Split('|');
                    if ((DateTime.Now - Convert.ToDateTime(lines[2])).TotalHours > 10)
                    {
                        runautoupgrade(appName, MID, TID);
                    }
                }
                else
                {
                    runautoupgrade(appName, MID, TID);
                }
            }
            catch (Exception ex)
            {
                // Fewer than three fields, an unparseable date or a failure while writing or
                // starting the batch file all end here and are reported with code 100.
                ErrorHandling(100, ex, true, ex.InnerException + @"-" + ex.Message, @"JIO Money");
            }
        }

        /// <summary>
        /// Writes AutoUpgrade.bat in the working directory and starts it.
        /// </summary>
        public void runautoupgrade(string myapp, string MID, string TID)
        {
            if (System.IO.File.Exists(@"AutoUpgrade.bat"))
            {
                System.IO.File.Delete(@"AutoUpgrade.bat");
            }
            // Only the letters and digits of MID and TID reach the batch text, and null becomes
            // empty. Example: AB-12/3 becomes AB123.
            MID = Regex.Replace(MID ?? "", "[^A-Za-z0-9]", "");
            TID = Regex.Replace(TID ?? "", "[^A-Za-z0-9]", "");
            // The updater path is built from the root of the current drive, such as C:\, and
            // receives the ids as MID and TID arguments with no space after each prefix.
            string batString = @"""" + Directory.GetDirectoryRoot(@"\") + @"TellaRioUpdate.exe"" MID" + MID + " TID" + TID;
            // With &&, cmd starts the application, found by its app-domain friendly name at the
            // drive root, only if the updater exits with code 0.
            batString = batString + $@" && ""{Directory.GetDirectoryRoot(@"\")}{myapp}""";
            System.IO.File.WriteAllText(@"AutoUpgrade.bat", batString);
            Process.Start(@"AutoUpgrade.bat");
        }
    }

}
