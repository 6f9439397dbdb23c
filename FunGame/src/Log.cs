/*
 * Buffers log lines in memory, each prefixed with the local time. Compile writes every buffered
 * line to log.txt, overwriting the file, and leaves the buffer intact.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace FunGame
{
    static class Log
    {
        static List<string> data = new List<string>();

        public static void Add(string text)
        {
            text = DateTime.Now.ToLongTimeString() + " : " + text;
            data.Add(text);
        }

        public static void Compile()
        {
            StreamWriter sw = new StreamWriter(new FileStream("log.txt", FileMode.Create, FileAccess.ReadWrite));
            foreach (string s in data)
            {
                sw.WriteLine(s);
            }
            sw.Close();
        }
    }
}
