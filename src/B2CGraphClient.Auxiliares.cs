/*
 * Builds one tab-separated report row from a CountRetInfo, numbering it with the shared
 * WriteResultOptions counter, and writes it to Globals.StreamWriter when a file is open and to the
 * console when asked.
 */
using System;

namespace B2CGraphClientCore
{
    public partial class B2CGraphClient
    {
        #region Auxiliares
        /// <summary>
        /// Запись строки отчета в файл и на консоль
        /// </summary>
        /// <param name="info"></param>
        /// <param name="options"></param>
        private void WriteResultConvert(CountRetInfo info, WriteResultOptions options)
        {
            // The counter is raised before use, so the first row is numbered 1.
            options.Number++;

            var line = string.Join("\t", options.Number, info.displayName, info.id, info.tenant, info.permisoCliente,
                info.rolTms, info.menuTms, info.menuTms2, info.login1, info.login2);

            if (Globals.StreamWriter != null)
                Globals.StreamWriter.WriteLine(line);

            if (options.WriteConsole)
                Console.WriteLine(line);
        }
        #endregion Auxiliares
    }
}
