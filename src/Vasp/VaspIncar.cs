/*
 * Collects INCAR options as name-value pairs with optional comments and writes them to an INCAR
 * file in a given directory.
 */
using System;
using System.Collections.Generic;
using Atomic.Structures;
using System.IO;
using Atomic.Libraries.Mathematics;

namespace Atomic.Vasp
{
	[Serializable]
	public class VaspIncar
	{
		private Dictionary<string, string> options;
		private Dictionary<string, string> comments;

		public VaspIncar()
		{
			this.options = new Dictionary<string, string>();
			this.comments = new Dictionary<string, string>();
		}

		public void Add(string name, string value)
		{
			this.Add(name, value, null);
		}

		/// <summary>
		/// Repeating a name with the same value is ignored, and so is any new comment given with
		/// it; a different value throws.
		/// </summary>
		public void Add(string name, string value, string comment)
		{
			if (this.options.ContainsKey(name) && this.options[name] != value)
			{
				throw new ArgumentException("Option already set to a different value.");
			}

			if (this.options.ContainsKey(name))
			{
				return;
			}

			this.options.Add(name, value);

			if (comment != null)
			{
				this.comments.Add(name, comment);
			}
		}

		public void Write(DirectoryInfo directory)
		{
			using (StreamWriter writer = new StreamWriter(Path.Combine(directory.FullName, "INCAR")))
			{
				foreach (var pair in this.options)
				{
					string text = string.Format("{0} = {1}", pair.Key, pair.Value);

					if (this.comments.ContainsKey(pair.Key))
					{
						// The option part is padded to 20 characters so the comments line up; for
						// example "ENCUT = 500" gets nine spaces before " ! ".
						text = text.PadRight(20) + " ! " + this.comments[pair.Key];
					}

					writer.WriteLine(text);
				}

				writer.Close();
			}
		}
	}
}
