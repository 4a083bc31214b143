using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace DalraNor.Tests
{
    /// <summary>
    /// Runs when the test assembly loads, before any project type reads %APPDATA%: points it at a
    /// folder beside the test binaries.
    /// </summary>
    static class TestEnvironment
    {
        public static readonly string AppData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appdata");

        [ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable("APPDATA", AppData);
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
