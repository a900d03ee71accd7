// Replacement for the quest-project library (HNGquest) that SideQuestsManager reads; called
// members only. A project is plain XML: every element is an item (its tag is free) with the
// attributes "uid" (a number unique in the project) and "name"; each other attribute is one of
// the item's fields, named as the game asks for it. A field holding a list (IntValues,
// StringValues) separates its entries with ','. The root element is the project's root item; the
// game reads its children as quest lines and theirs as quests, e.g.
//   <Quests><Line uid="1" name="Letters"><Quest uid="2" name="First" MissionType="dialogOnly"
//     GiverTown="-1" StartDialog="tQuest2Start" RewardGold="100"/></Line></Quests>
using System.Xml;
using UnityEngine;

namespace HNGquest
{
	public class Project
	{
		public ProjectItem root;

		/// <summary>
		/// Reads the project from a TextAsset of the game's resources; false when missing or broken.
		/// </summary>
		public bool Load(string path)
		{
			TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
			return asset != null && LoadText(asset.text);
		}

		public bool LoadText(string xml)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.LoadXml(xml);
			}
			catch (XmlException e)
			{
				Debug.LogError("Quest project can't be read: " + e.Message);
				return false;
			}
			root = new ProjectItem(doc.DocumentElement, null);
			return true;
		}

		/// <summary>
		/// The item of this uid anywhere in the project, or null.
		/// </summary>
		public ProjectItem FindItemByUID(int uid)
		{
			return root != null ? root.Find(uid) : null;
		}
	}
}
