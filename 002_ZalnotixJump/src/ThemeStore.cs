/*
 * Keeps one Theme per ThemeIds slot plus the shared settings. It fills them from the Themes
 * resource and saves or restores player progress in a separate Themes-UserData document.
 */
using System.Xml;

public static class ThemeStore
{
	private static Theme[] themes;
	public static Theme[] Themes { get{return themes;} }

	public static ThemeSharedSettings Shared { get; private set; }
	
	static ThemeStore()
	{
		themes = new Theme[(int)ThemeIds.Max];
		Shared = new ThemeSharedSettings();
	}
	
	public static void Save()
	{
	}
	
	public static void Load()
	{
		XmlHelper.LoadResource((doc) => 
		{
			var root = doc["T"];
			if (root != null && root.ChildNodes.Count > 0)
			{
				// Children named T become themes stored at their own Id; any other child is read
				// as shared settings.
				for (byte i = 0; i < root.ChildNodes.Count; ++i)
				{
					var node = root.ChildNodes[i];
					if (node.LocalName == "T")
					{
						var theme = new Theme();
						theme.LoadFromXml(node);
						themes[(byte)theme.Id] = theme;
					}
					else
					{
						Shared.LoadFromXml(node);
					}
				}
			}
		}, "Themes");
	}
	
	public static void SaveUserData()
	{
		XmlHelper.Save((doc) => 
		{
			var root = doc.AddElement("T");
			root.AddAttribute("CT", (byte)Froggy.CurrentTheme.Id, 1);

			if (themes != null)
			foreach (var theme in themes)
			{
				// Themes with Id 0 are left out of the saved progress.
				if (theme != null && (byte)theme.Id != 0)
				{
					theme.SaveUserDataToXml(root.AddElement("T"));
				}
			}

		}, "Themes-UserData");
	}
	
	public static void LoadUserData(out Theme current)
	{
		// Defaults to theme 1 when CT is absent; the chosen theme's resources are loaded before
		// returning.
		byte currentTheme = 1;
		XmlHelper.Load(doc => 
		{
			var root = doc["T"];
			currentTheme = root.GetAttribute_b("CT", 1);
			
			if (root != null)
			{
				foreach (XmlNode node in root.ChildNodes)
				{
					byte themeId = node.GetAttribute_b("Id", 1);
					// Each saved entry is merged into the already loaded theme with the same Id,
					// so Load must have run first.
					themes[themeId].MergeUserDataFromXml(node);
				}
			}
		}, "Themes-UserData");

		current = Themes[currentTheme];
		current.LoadResources();
	}
}
