using DalraNor.RegAsm;
using Microsoft.Win32;
using Xunit;

namespace DalraNor.Tests
{
    // Under Mono the registry is Mono's own store (~/.mono/registry).
    public class RegAsmTests
    {
        const string Key = "DalraNorAddinTest";
        const string Path = @"SOFTWARE\Microsoft\Office\PowerPoint\Addins\" + Key;

        [Fact]
        public void Main_registers_fixes_and_unregisters()
        {
            // Runs the registration program's Main with command-line arguments.
            var main = typeof(RegisterAddin).Assembly.EntryPoint;
            var path = @"SOFTWARE\Microsoft\Office\PowerPoint\Addins\" + RegisterAddin.keyName;
            main.Invoke(null, new object[] { new[] { "register" } });
            using (var k = Registry.CurrentUser.OpenSubKey(path))
            {
                // LoadBehavior 3 is the value register writes.
                Assert.Equal(3, k.GetValue("LoadBehavior"));
                Assert.EndsWith("/DalraNor/DalraNor.vsto|vstolocal", (string)k.GetValue("Manifest"));
            }
            // Only a "bin" folder is dropped, not those letters inside another name.
            Assert.Equal("file:////home/robin/DalraNor/DalraNor.vsto|vstolocal", RegisterAddin.GetConfig("/home/robin/DalraNor").Manifest);
            // What register wrote is what fix checks against.
            Assert.True(new RegisterAddin().FixAddin(RegisterAddin.keyName, false));
            main.Invoke(null, new object[] { new[] { "fix" } });
            // Unregister must remove the whole key, not just its values.
            main.Invoke(null, new object[] { new[] { "unregister" } });
            Assert.Null(Registry.CurrentUser.OpenSubKey(path));
        }

        [Fact]
        public void FixAddin_checks_and_fixes()
        {
            var addin = new RegisterAddin();
            // The registry keeps values between runs, so the test starts with no key.
            addin.un_register_addins(Key);
            // With false FixAddin only checks: it reports the problem and creates no key.
            Assert.False(addin.FixAddin(Key, false));
            Assert.False(addin.hasKey(Key));
            Assert.True(addin.FixAddin(Key));
            Assert.True(addin.FixAddin(Key, false));

            using (var k = Registry.CurrentUser.OpenSubKey(Path, true))
                k.SetValue("LoadBehavior", 0, RegistryValueKind.DWord);
            Assert.False(addin.FixAddin(Key, false));
            Assert.True(addin.FixAddin(Key));
            using (var k = Registry.CurrentUser.OpenSubKey(Path))
                Assert.Equal(3, k.GetValue("LoadBehavior"));
            addin.un_register_addins(Key);
        }
    }
}
