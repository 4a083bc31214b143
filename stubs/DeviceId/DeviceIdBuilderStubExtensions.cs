// Stand-in for the three DeviceIdBuilder extension methods of DeviceId.Windows (not served here).
// They add components with the values read on this (Linux) machine: /proc/cpuinfo, the DMI
// board serial and the serial of the block device the root file system lives on.
using System;
using System.IO;
using System.Linq;
using DeviceId.Components;

namespace DeviceId
{
    public static class DeviceIdBuilderStubExtensions
    {
        public static DeviceIdBuilder AddProcessorId(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("ProcessorId", new DeviceIdComponent(() =>
            {
                // The first processor's identity: vendor, family, model and stepping.
                var keys = new[] { "vendor_id", "cpu family", "model", "stepping" };
                var block = ReadText("/proc/cpuinfo")?.Split(new[] { "\n\n" }, StringSplitOptions.None)[0];
                var values = block?.Split('\n').Select(l => l.Split(new[] { ':' }, 2))
                    .Where(p => p.Length == 2 && keys.Contains(p[0].Trim())).Select(p => p[1].Trim());
                return values == null ? null : string.Join("-", values);
            }));
        }

        public static DeviceIdBuilder AddMotherboardSerialNumber(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("MotherboardSerialNumber", new DeviceIdComponent(() => ReadText("/sys/class/dmi/id/board_serial")?.Trim()));
        }

        public static DeviceIdBuilder AddSystemDriveSerialNumber(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("SystemDriveSerialNumber", new DeviceIdComponent(() =>
            {
                // mountinfo: "... <mount point> ... - <fs type> <source> ..."; the source of "/" names the device.
                var root = ReadText("/proc/self/mountinfo")?.Split('\n').Select(l => l.Split(' '))
                    .FirstOrDefault(f => f.Length > 4 && f[4] == "/");
                if (root == null) return null;
                var dev = Path.GetFileName(root[Array.IndexOf(root, "-") + 2]);
                // A partition (vda1, nvme0n1p1) has no serial of its own: fall back to its disk.
                return ReadText("/sys/class/block/" + dev + "/serial")?.Trim()
                    ?? ReadText("/sys/class/block/" + dev.TrimEnd("0123456789".ToCharArray()).TrimEnd('p') + "/serial")?.Trim();
            }));
        }

        private static string ReadText(string path)
        {
            try { return File.ReadAllText(path); } catch { return null; }
        }
    }
}
