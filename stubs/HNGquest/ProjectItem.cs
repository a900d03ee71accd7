// Replacement for the quest-project library's item (HNGquest.ProjectItem): one element of the
// project XML (see Project.cs) with its fields, its parent and its children; called members only.
// A missing field reads as 0, "", the enum's first value or an empty list.
using System;
using System.Collections.Generic;
using System.Xml;

namespace HNGquest
{
	public class ProjectItem
	{
		public int uid;
		public string name = string.Empty;
		public ProjectItem parent;
		public List<ProjectItem> childs = new List<ProjectItem>();
		private Dictionary<string, string> values = new Dictionary<string, string>();

		public ProjectItem(XmlElement e, ProjectItem parentItem)
		{
			parent = parentItem;
			foreach (XmlAttribute a in e.Attributes)
				values[a.Name] = a.Value;
			int.TryParse(StringValue("uid"), out uid);
			name = StringValue("name");
			foreach (XmlNode n in e.ChildNodes)
				if (n is XmlElement)
					childs.Add(new ProjectItem((XmlElement)n, this));
		}

		public ProjectItem Find(int id)
		{
			if (uid == id)
				return this;
			foreach (ProjectItem c in childs)
			{
				ProjectItem found = c.Find(id);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// The item has the field, maybe empty.
		/// </summary>
		public bool HaveProperty(string id)
		{
			return values.ContainsKey(id);
		}

		/// <summary>
		/// The item has the field with a value in it.
		/// </summary>
		public bool HaveValue(string id)
		{
			return StringValue(id).Length > 0;
		}

		public string StringValue(string id)
		{
			string v;
			return values.TryGetValue(id, out v) ? v.Trim() : string.Empty;
		}

		public string[] StringValues(string id)
		{
			string v = StringValue(id);
			if (v.Length == 0)
				return new string[0];
			string[] list = v.Split(',');
			for (int i = 0; i < list.Length; i++)
				list[i] = list[i].Trim();
			return list;
		}

		public int IntValue(string id)
		{
			int v;
			int.TryParse(StringValue(id), out v);
			return v;
		}

		public int[] IntValues(string id)
		{
			return Array.ConvertAll(StringValues(id), s => { int v; int.TryParse(s, out v); return v; });
		}

		/// <summary>
		/// The field holds the enum value's name (or its number).
		/// </summary>
		public T EnumValue<T>(string id) where T : struct
		{
			T v;
			return Enum.TryParse(StringValue(id), true, out v) ? v : default(T);
		}
	}
}
