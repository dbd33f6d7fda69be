using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

// The program's Messenger, language service and registration state are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsPartitionManager.Tests
{
    internal static class Program
    {
        /// <summary>
        /// The program reads its version, title and trademark from the entry assembly, which here is the test host.
        /// </summary>
        [ModuleInitializer]
        internal static void EnterAsTheProgram() => Assembly.SetEntryAssembly(typeof(Helper.MainAssemblyHelper).Assembly);
    }

    /// <summary>
    /// WPF does not load here: where a job's chain goes on into a window, a message box or a value
    /// converter, the run stops at the first method that needs it, with the WPF assembly missing.
    /// </summary>
    internal static class Wpf
    {
        /// <summary>
        /// Runs the step; returns the name of the WPF-bound method it stopped at (for a lambda, the
        /// method that holds it), or null when it ran through.
        /// </summary>
        public static string StopsAt(Action step)
        {
            try
            {
                step();
                return null;
            }
            catch (FileNotFoundException e) when (e.FileName != null && (e.FileName.StartsWith("Presentation") || e.FileName.StartsWith("WindowsBase")))
            {
                string name = new StackTrace(e).GetFrame(0).GetMethod().Name;
                return name.StartsWith("<") ? name.Substring(1, name.IndexOf('>') - 1) : name;
            }
        }
    }
}
