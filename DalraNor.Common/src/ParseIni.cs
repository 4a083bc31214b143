/*
 * Wraps the ini-parser library to read an INI document from a file or from raw text. A relative
 * file path resolves against Env.CurrentDirectory. A parse or read failure leaves data null;
 * getConfig then returns "" and SetConfig returns false. Reads and writes address the section
 * named by mainKey. Only file-backed instances can write back. localUpdater is a single lazily
 * created instance over install.ini.
 */
using System;
using IniParser;
using IniParser.Model;
using IniParser.Parser;
using System.IO;

namespace DalraNor.Common
{
	public class ParseIni
	{
		static readonly Lazy<ParseIni> _localUpdater = new Lazy<ParseIni>(() => new ParseIni("install.ini"));

		/// <summary>
		/// Each access resets mainKey to "m", because any caller may have switched the shared
		/// instance to another section with setMainKey.
		/// </summary>
		public static ParseIni localUpdater => _localUpdater.Value.setMainKey("m");
		private string localINI;
		public string mainKey;
        private FileIniDataParser parser;
        private IniDataParser textParser;
        public IniData data;

		private ParseIni() { }

		public ParseIni(string value,bool isPath=true) : base()
        {

			if(isPath)
            {
				if (Path.IsPathRooted(value))
				{
					this.localINI = value;//INI文件名
				}
				else
                {
					this.localINI = System.IO.Path.Combine(Env.CurrentDirectory, value);//INI文件名
				}
				try
				{
					parser = new FileIniDataParser();
					data = parser.ReadFile(this.localINI);
				}
				catch
				{
					data = null;
				}

			}
            else
            {
				try
				{
					this.textParser = new IniDataParser();
					data = this.textParser.Parse(value);

				}
				catch
				{
					data = null;
				}
			}
		}
		/*读取INI文件指定*/
		public bool hasData => data is object;

        public ParseIni setMainKey(string key)
        {
			this.mainKey = key;
			return this;
        }

		public string getConfig(string key)
		{
			if (hasData)
			{
				try
				{
					// Any exception while looking up the section or key is swallowed, and the
					// method falls back to "".
					return this.data[this.mainKey][key];
				}
				catch { }
			}

			return "";
		}




		/*写INI文件指定内容*/
		public bool SetConfig(string key, string value)
		{
			// parser is set only on the file path branch, so instances built from text always
			// return false here.
			if(hasData && parser is object)
            {
				try
				{
					data[mainKey][key] = value;
					// The whole document, not just this key, is rewritten to localINI.
					parser.WriteFile(localINI, data);
					return true;
				}
				catch { }
			}

			return false;



		}
	}
}
