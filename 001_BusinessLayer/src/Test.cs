/*
 * Invokes a public method by name: Args[1] and Args[2] form a dotted type name, Args[3] names the
 * method, and Args[4] split on '|' gives string arguments, one per parameter. Failures are logged
 * and rethrown.
 */
using System;
using System.Reflection;
using DataLayer;

namespace BusinessLayer
{
    public class Test
    {
        public static void RunDebugOnFunction(string[] Args)
        {
            try
            {
                Type type = GetTypeFromString(Args[1] + "." + Args[2]);
                string[] strParametersArray = Args[4].Split('|');
                if (type != null)
                {
                    Object obj = Activator.CreateInstance(type);
                    MethodInfo m = type.GetMethod(Args[3]);
                    m.Invoke(obj, strParametersArray);
                }
            }
            catch (Exception ex)
            {
                SyvoFenImportClass.WriteToLogFile(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the first loaded assembly's match, or null, in which case nothing is invoked.
        /// </summary>
        public static Type GetTypeFromString(string typeName)
        {

            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = a.GetType(typeName);
                if (type != null)
                    return type;
            }
            return null;
        }


    }
}
