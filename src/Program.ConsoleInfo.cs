using System;

namespace B2CGraphClientCore
{
    public static partial class Program
    {
        /// <summary>
        /// Вывод информации на консоль
        /// </summary>
        /// <param name="info"></param>
        static void ConsoleInfo(object info)
        {
            // WriteLine(object) prints the ToString result; a null prints an empty line.
            Console.WriteLine(info);
        }
    }
}
