/*
 * Declares a class whose only member is an empty constructor.
 */
using System.Runtime.CompilerServices;
using SyvoFen;

namespace BusinessLayer
{
    public class Logic
    {
        public Logic()
        {

        }
    }
}
