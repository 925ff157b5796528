/*
 * Base class that gives derived types a ToString listing their public fields through reflection.
 * The type argument T is not used in the code.
 */
using System;
using System.Text;
using System.Reflection;

namespace Service.Mapping.Lib.Util
{
	public abstract class AbstractGenericToString<T>
	{
		public override string ToString()
		{
			//default toString implementation - allows for generic derived implementations elsewhere

			Type type = this.GetType();
			// Called without binding flags, GetFields returns only public fields, so private state
			// is left out of the text.
			FieldInfo[] fields = type.GetFields();
			StringBuilder sb = new StringBuilder();

			int lastIndex = fields.Length - 1;
			for (int i = 0; i < fields.Length; i++)
			{
				FieldInfo field = fields[i];
				string name = field.Name;
				object value = field.GetValue(this);
				// Each field becomes one indented "name = value" line, and a null value prints as
				// empty text.
				sb.AppendFormat("  {0} = {1}", name, value);

				// A newline separates lines but does not follow the last one. A type with no
				// public fields therefore yields an empty string.
				if (i != lastIndex)
				{
					sb.Append(Environment.NewLine);
				}
			}

			string s = sb.ToString();
			return s;
		}
	}

}
