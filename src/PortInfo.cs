/*
 * Collects port names for an atomic entity from a file named after the entity, lowercased with
 * ".m.h" appended, inside the project folder read from ./PATH.ini. Each line is split into tokens,
 * and the token after a leading "PORT" is collected. A null entity or one with children yields
 * null. A missing folder or file is thrown again as a new exception with the same message.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace NewSES_Editor_WPF
{
    public class PortInfo
    {
        public static ObservableCollection<string> getPortInfo(Entity entity)
        {
            if (entity == null)
                return null;

            // files only exist in atomic nodes
            if (entity.Children.Count != 0)
                return null;

            ObservableCollection<string> ports = new ObservableCollection<string>();

            StringBuilder pathBuilder = new StringBuilder(100);
            // When the key is absent, the default text "error" becomes the folder part of the
            // path; at most 100 characters fit in the buffer.
            SES.C_INIF.GetPrivateProfileString("ProjectPath", "PATH", "error", pathBuilder, 100, "./PATH.ini");
            string fileName = System.IO.Path.Combine(pathBuilder.ToString(), entity.getName().ToLower());

            fileName += ".m.h";
            char[] charSeparators = new char[] { '\t', '*', ' ', ';' };

            StreamReader sr = null;
            try
            {
                sr = new StreamReader(fileName);
            }
            catch (DirectoryNotFoundException dirEx)
            {
                throw new DirectoryNotFoundException(dirEx.Message);
            }
            catch (FileNotFoundException fileEx)
            {
                throw new FileNotFoundException(fileEx.Message);
            }
            while (sr.Peek() >= 0)
            {
                string text = sr.ReadLine();
                // Splitting on tab, '*', space and ';' with empty entries removed turns
                // "PORT\tin1;" into "PORT" and "in1", so in1 is added.
                string[] result = text.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);
                if (text != "" && result.Length > 0)
                {
                    // A line consisting only of "PORT" has no second token and is skipped.
                    if (result[0].Equals("PORT") && result.Length > 1)
                    {
                        ports.Add(result[1]);
                    }
                }
            }
            sr.Close();

            return ports;
        }
    }
}
