/*
 * Turns a command-line array into named options. A token starting with '-' names an option, and
 * the token right after it, if it lacks a leading '-', becomes its value. The Read methods then
 * look options up by name without the dash.
 */
using System;
using System.Collections.Generic;

namespace Bririnia.Gimbal
{
	internal class ArgumentParser
	{
		SortedDictionary<string, string> mArguments;

		public ArgumentParser(string[] args)
		{
			mArguments = new SortedDictionary<string, string>(); 

			// Example: {"-w", "800", "-fast"} stores w = "800" and fast = null. A bare "-" is
			// skipped. A repeated name keeps the later value.
			for (int index = 0; index < args.Length; ++index)
			{
				if (args[index][0] == '-')
				{
					if (args[index].Length >1)
					{
						string name = args[index].Substring(1);
						mArguments[name] = null;
					}
				}
				else if (index >= 1 && args[index-1][0] == '-' && args[index-1].Length > 1)
				{
					string name = args[index - 1].Substring(1);
					mArguments[name] = args[index];
				}
			}

		}

		public bool ReadArgString(string name, out string value)
		{
			mArguments.TryGetValue(name, out value);
			// Returns false for flags given without a value, since they are stored as null.
			return string.IsNullOrEmpty(value) == false;
		}

		public bool ReadArgInt(string name, out int value)
		{
			if (mArguments.ContainsKey(name))
			{
				value = Int32.Parse(mArguments[name]);
				return true;
			}
			value = 0;
			return false;
		}

		public bool ReadArgFloat(string name, out float value)
		{
			try
			{

				// A missing name throws in the indexer, so it lands in the catch and returns
				// false, like an unparsable value.
				value = Single.Parse(mArguments[name]);
				return true;
			}
			catch(Exception)
			{
				value = 0;
				return false;
			}
		}

		public bool ReadArgBool(string name)
		{
			return mArguments.ContainsKey(name);
		}

	}

}
