/*
 * Registers, checks, repairs and removes an Office PowerPoint add-in entry under the registry's
 * PowerPoint Addins key, in both the 32-bit and 64-bit registry views of either the current-user
 * or the local-machine hive. GetConfig builds the four values (description, friendly name, load
 * behavior, manifest URL) that Registry_addins writes and FixAddin compares against. FixAddin
 * falls back to a full Registry_addins rewrite when a view lacks the key and fixing is requested.
 * Registration also sets a value with the manifest under one Kingsoft add-ins path and deletes any
 * value with the same name under the other.
 */
using Microsoft.Win32;
using DalraNor.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace DalraNor.RegAsm
{
    public class RegisterAddin
    {
        
        
        /// <summary>
        /// Default add-in key name, changed by the static constructor in debug builds; the instance
        /// methods take their own keyName parameter, which hides this field inside them.
        /// </summary>
        public static string keyName;
        
        
        public static string baseSubKeyPath;
        
        
        /// <summary>
        /// Kingsoft add-ins key that receives a value named after the add-in, holding the manifest,
        /// when that key already exists.
        /// </summary>
        public static string wpsSubKeyPath;
        
        
        /// <summary>
        /// Kingsoft key from which registration and not unregistration deletes a value named after
        /// the add-in.
        /// </summary>
        public static string wpsOtherSubKeyPath;
        
        
        /// <summary>
        /// Base folder that GetConfig combines with a relative path to locate the manifest.
        /// </summary>
        public static string CurrentDirectory;
        
        
        public const string vstoName = "DalraNor";
        
        /// <summary>
        /// Field values are set here, so debug builds can pick a different key name and folder
        /// before any method reads them.
        /// </summary>
        static RegisterAddin()
        {
            keyName = "DalraNorAddin";
            baseSubKeyPath = "SOFTWARE\\Microsoft\\Office\\PowerPoint\\Addins\\";
            wpsSubKeyPath = "Software\\Kingsoft\\Office\\6.0\\add-ins\\";
            wpsOtherSubKeyPath = "Software\\Kingsoft\\Presentation\\add-ins\\";
            CurrentDirectory = Env.CurrentDirectory;
            if (Env.isDebug)
            {
                keyName = "DalraNorAddinDebug";
                string debugManifest = "Debug/DalraNor.vsto";
                string debugDirectory = Env.getModulePath("DalraNorAddinDebug", "");
                // CurrentDirectory is redirected only when Debug/DalraNor.vsto exists under the
                // module path; otherwise the Env default stays.
                if (File.Exists(Path.Combine(debugDirectory, debugManifest)))
                {
                    CurrentDirectory = debugDirectory;
                }
            }
        }
        
        public static Config GetConfig(string path = "DalraNor")
        {
            bool isAbsPath = Path.IsPathRooted(path);
            string directoryPath;
            if (isAbsPath)
            {
                directoryPath = path;
            }
            else
            {
                directoryPath = Path.Combine(RegisterAddin.CurrentDirectory, path);
            }
            // Only a "bin" folder is removed, so "C:\app\bin\DalraNor" becomes "C:\app\DalraNor".
            directoryPath = directoryPath.Replace(Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar, Path.DirectorySeparatorChar.ToString());
            string manifest = "file:///" + directoryPath + "/DalraNor.vsto|vstolocal";
            string desc = (System.Globalization.CultureInfo.InstalledUICulture.Name.ToLower() == "zh-cn") ? "专注演示" : "DalraNor";
            return new Config
            {
                Description = desc + " " + DalraNor.Common.Env.Version,
                FriendlyName = "DalraNor",
                LoadBehavior = 3,
                Manifest = manifest,
            };
        }
        /// <summary>
        /// Returns two base keys, the 32-bit view first and then the 64-bit view, so each caller
        /// touches the same add-in path once per view; the caller owns and closes these handles.
        /// </summary>
        private RegistryKey[] getAllHKeys(bool isLocalMachine)
        {
            RegistryHive hive = RegistryHive.CurrentUser;
            if (isLocalMachine)
            {
                hive = RegistryHive.LocalMachine;
            }
            RegistryView[] views = new[] { RegistryView.Registry32, RegistryView.Registry64 };
            List<RegistryKey> result = new List<RegistryKey>();
            foreach (RegistryView v in views)
            {
                result.Add(RegistryKey.OpenBaseKey(hive, v));
            }
            return result.ToArray();
        }
        /// <summary>
        /// Opens the add-in key for writing in each view and returns one entry per view, null where
        /// the key is absent, so the result always has two elements in view order.
        /// </summary>
        public RegistryKey[] getKeys(string keyName, bool isLocalMachine)
        {
            RegistryKey[] hKeys = getAllHKeys(isLocalMachine);
            List<RegistryKey> keys = new List<RegistryKey>();
            foreach (RegistryKey hkey in hKeys)
            {
                string keyPath = RegisterAddin.baseSubKeyPath + keyName;
                keys.Add(hkey.OpenSubKey(keyPath, true));
            }
            return keys.ToArray();
        }
        
        /// <summary>
        /// True when the key exists in at least one view; each key found is closed before
        /// returning.
        /// </summary>
        public bool hasKey(string keyName, bool isLocalMachine = false)
        {
            
            RegistryKey[] keys = getKeys(keyName, isLocalMachine);
            bool hasKey = false;
            foreach (RegistryKey addKey in keys)
            {
                if (addKey != null)
                {
                    hasKey = true;
                    addKey.Close();
                }
            }
            return hasKey;
        }
        
        /// <summary>
        /// Compares LoadBehavior and Manifest in each view with GetConfig's values. With isFix
        /// false it only reports: for example a key missing from the 64-bit view gives false. With
        /// isFix true, wrong values are overwritten in place, and a missing key in any view
        /// triggers a full rewrite through Registry_addins; the method then returns true. A
        /// LoadBehavior value that is absent or not an integer makes the cast throw, and the catch
        /// returns false.
        /// </summary>
        public bool FixAddin(string keyName, bool isFix = true, bool isLocalMachine = false)
        {
            try
            {
                RegistryKey[] keys = getKeys(keyName, isLocalMachine);
                Config values = RegisterAddin.GetConfig();
                string loadBehaviorValueName = "LoadBehavior";
                string manifestValueName = "Manifest";
                bool isOk = true;
                foreach (RegistryKey addKey in keys)
                {
                    if (addKey != null)
                    {
                        if (((int)(addKey.GetValue(loadBehaviorValueName))) != values.LoadBehavior)
                        {
                            isOk = false;
                            if (isFix)
                            {
                                isOk = true;
                                addKey.SetValue(loadBehaviorValueName, values.LoadBehavior, RegistryValueKind.DWord);
                            }
                        }
                        if (((string)(addKey.GetValue(manifestValueName))) != values.Manifest)
                        {
                            isOk = false;
                            if (isFix)
                            {
                                isOk = true;
                                addKey.SetValue(manifestValueName, values.Manifest);
                            }
                        }
                    }
                    else
                    {
                        isOk = false;
                    }
                }
                // Closed only after every view is read: Mono's registry gives both views one
                // store, and closing one handle empties the other.
                foreach (RegistryKey addKey in keys)
                {
                    addKey?.Close();
                }
                // The rewrite happens after the handles above are closed, because Registry_addins
                // deletes and recreates the same key.
                if (isFix && (!isOk))
                {
                    this.Registry_addins(keyName, values, isLocalMachine);
                }
                return isFix ? isFix : isOk;
            }
            catch (Exception e)
            {
                Console.WriteLine("FixAddin出错:" + e.Message);
                return false;
            }
        }
        
        /// <summary>
        /// Opens the Addins parent key read-only in each view and drops views where it is absent,
        /// so the array may hold zero, one or two keys, which the caller must close.
        /// </summary>
        public RegistryKey[] getAddinKeys(bool isLocalMachine = false)
        {
            var hKeys = getAllHKeys(isLocalMachine);
            return hKeys.Select(hkey => hkey.OpenSubKey(RegisterAddin.baseSubKeyPath)).Where(addKey => addKey != null).ToArray();
        }
        /// <summary>
        /// Only the exact string "normal" selects the local-machine hive; any other value,
        /// including null, selects the current user.
        /// </summary>
        public void Registry_addins(string keyName, Config values, string privileges)
        {
            if (privileges == "normal")
            {
                this.Registry_addins(keyName, values, true);
                return;
            }
            this.Registry_addins(keyName, values, false);
        }
        
        /// <summary>
        /// In each view the existing key is deleted and recreated rather than updated, so values
        /// other than the four written here do not survive. Registry.DeleteSubKey throws when the
        /// key has child keys, which sends control to the catch. A failure in the current-user hive
        /// is retried once in the local-machine hive; a failure there is only logged.
        /// </summary>
        public void Registry_addins(string keyName, Config values, bool isLocalMachine = false)
        {
            try
            {
                var hKeys = getAllHKeys(isLocalMachine);
                string keyPath = RegisterAddin.baseSubKeyPath + keyName;
                foreach (RegistryKey hkey in hKeys)
                {
                    
                    RegistryKey addKey = hkey.OpenSubKey(keyPath);
                    if (addKey != null)
                    {
                        hkey.DeleteSubKey(keyPath);
                        addKey.Close();
                    }
                    
                    RegistryKey regkey = hkey.CreateSubKey(keyPath);
                    // The view is logged because the same key path appears twice, once per view.
                    Console.WriteLine(String.Format("{0} View:{1}", regkey, hkey.View));
                    regkey.SetValue("Description", values.Description);
                    regkey.SetValue("FriendlyName", values.FriendlyName);
                    regkey.SetValue("LoadBehavior", values.LoadBehavior, RegistryValueKind.DWord);
                    regkey.SetValue("Manifest", values.Manifest);
                    regkey.Close();
                    
                    RegistryKey wpskey = hkey.OpenSubKey(RegisterAddin.wpsSubKeyPath, true);
                    if (wpskey != null)
                    {
                        wpskey.SetValue(keyName, values.Manifest, RegistryValueKind.String);
                        Console.WriteLine(String.Format("{0} keyName:{1} View:{2}", wpskey, keyName, hkey.View));
                        wpskey.Close();
                    }
                    
                    RegistryKey wpsotherkey = hkey.OpenSubKey(RegisterAddin.wpsOtherSubKeyPath, true);
                    if (wpsotherkey != null)
                    {
                        if (wpsotherkey.GetValue(keyName) != null)
                        {
                            wpsotherkey.DeleteValue(keyName);
                            Console.WriteLine(String.Format("{0} keyName:{1} View:{2}", wpsotherkey, keyName, hkey.View));
                        }
                        wpsotherkey.Close();
                    }
                    hkey.Close();
                }
                Console.WriteLine("注册完成");
            }
            catch (Exception e)
            {
                Console.WriteLine("注册出错:" + e.Message);
                if (!isLocalMachine)
                {
                    Console.WriteLine("尝试使用管理员权限");
                    this.Registry_addins(keyName, values, true);
                }
            }
        }
        
        /// <summary>
        /// Same string rule as the Registry_addins overload: "normal" maps to the local-machine
        /// hive.
        /// </summary>
        public void un_register_addins(string keyName, string privileges)
        {
            if (privileges == "normal")
            {
                this.un_register_addins(keyName, true);
                return;
            }
            this.un_register_addins(keyName, false);
        }
        
        /// <summary>
        /// A null or empty name returns at once, since keyPath would otherwise be the Addins parent
        /// key itself.
        /// </summary>
        public void un_register_addins(string keyName, bool isLocalMachine = false)
        {
            if (String.IsNullOrEmpty(keyName))
            {
                return;
            }
            try
            {
                var hKeys = getAllHKeys(isLocalMachine);
                string keyPath = RegisterAddin.baseSubKeyPath + keyName;
                bool hasAdd = false;
                foreach (RegistryKey hkey in hKeys)
                {
                    // The WPS value is removed in each view whether or not the PowerPoint key
                    // exists there, so a leftover WPS entry is still cleaned up.
                    RegistryKey addKey = hkey.OpenSubKey(keyPath);
                    RegistryKey wpskey = hkey.OpenSubKey(RegisterAddin.wpsSubKeyPath, true);
                    if (wpskey != null)
                    {
                        if (wpskey.GetValue(keyName) != null)
                        {
                            wpskey.DeleteValue(keyName);
                            Console.WriteLine(String.Format("{0} keyName:{1} View:{2}", wpskey, keyName, hkey.View));
                        }
                        wpskey.Close();
                    }
                    if (addKey != null)
                    {
                        hasAdd = true;
                        // The key's name is captured before Close because it is printed after the
                        // key is deleted.
                        string addKeyName = addKey.ToString();
                        addKey.Close();
                        hkey.DeleteSubKey(keyPath, true);
                        Console.WriteLine(String.Format("{0} View:{1}", addKeyName, hkey.View));
                        hkey.Close();
                    }
                }
                // The message reports whether any view held the PowerPoint key, not whether WPS
                // values were removed.
                Console.WriteLine(hasAdd ? "卸载已完成" : "插件不存在");
            }
            catch (Exception e)
            {
                Console.WriteLine("卸载出错:" + e.Message);
            }
        }
        /// <summary>
        /// Holds the values written under the add-in key; each field name matches the registry
        /// value name that Registry_addins and FixAddin use.
        /// </summary>
        public struct Config
        {
            
            
            public string Description;
            
            
            public string FriendlyName;
            
            
            /// <summary>
            /// Stored as a DWORD; FixAddin compares it with the registry value after casting to
            /// int.
            /// </summary>
            public int LoadBehavior;
            
            
            /// <summary>
            /// Compared as an exact string, so a manifest URL that differs only in case or
            /// separators counts as a mismatch and is rewritten.
            /// </summary>
            public string Manifest;
        }
    }
}
