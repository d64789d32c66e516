using System;
using System.IO;
using System.Linq;

namespace ASP {
    /// <summary>
    /// Site helpers shared by the application class.
    /// </summary>
    public class _Globals {

        /// <summary>
        /// Lists the files of a folder that have one of the given extensions, sorted by name; a
        /// missing folder has none.
        /// Row 0, column 0 holds the number of files plus one; each file takes a row from 1 onward,
        /// with its text in column 3 and its name in column 4.
        /// </summary>
        /// <param name="strFolder"></param>
        /// <param name="strExtension"></param>
        /// <param name="strTestBlock"></param>
        /// <returns></returns>
        public string[,] get_sorted_file_names(string strFolder, string[] strExtension, string strTestBlock) {
            string[] files = (Directory.Exists(strFolder) ? Directory.GetFiles(strFolder) : new string[0])
                .Where(f => strExtension.Contains(Path.GetExtension(f).TrimStart('.'), StringComparer.OrdinalIgnoreCase))
                .OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal)
                .ToArray();

            string[,] result = new string[files.Length + 1, 5];
            result[0, 0] = (files.Length + 1).ToString();
            for (int i = 0; i < files.Length; i++) {
                result[i + 1, 3] = File.ReadAllText(files[i]);
                result[i + 1, 4] = Path.GetFileName(files[i]);
            }
            return result;
        }
    }

    /// <summary>
    /// Indexes of a user-group data array; index 0 is not used.
    /// </summary>
    public enum myData_USERGROUPS {
        sGroupName = 1,
        sDescription,
        iLevel,
        fkUserID,
        sActive,
        sPassword
    }
}
