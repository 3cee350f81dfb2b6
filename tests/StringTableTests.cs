// The string table and the language files it reads: translation of labels and ids in the device
// language, run in this process, and the files checked against the UI prefab.
using System;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class StringTableTests : IDisposable
{
    /// <summary>
    /// Application.systemLanguage is shared static state, so it is put back to English after each
    /// test.
    /// </summary>
    public void Dispose() { Application.systemLanguage = SystemLanguage.English; }

    [Fact]
    public void TheStringTableTranslatesLabelsAndIdsInTheDeviceLanguage()
    {
        Application.systemLanguage = SystemLanguage.French;
        var french = new StringTable();
        Assert.Equal("Jouer", french.GetTranslationForLabel("text_play"));
        // Labels are trimmed before lookup. scoreValue maps to the do-not-translate marker, and an
        // unknown label yields !NO_ID!.
        Assert.Equal("Jouer", french.GetTranslationForLabel(" text_play "));
        Assert.Equal("*DO_NOT_TRANSLATE*", french.GetTranslationForLabel("scoreValue"));
        Assert.Equal("!NO_ID!", french.GetTranslationForLabel("no_such_label"));
        // Translate looks up only bracketed ids: text without brackets comes back untouched,
        // spaces included, and an unknown id comes back with its brackets.
        Assert.Equal("Oui", french.Translate("[UI_YES]"));
        Assert.Equal(" plain text ", french.Translate(" plain text "));
        Assert.Equal("[NO_SUCH_ID]", french.Translate("[NO_SUCH_ID]"));

        Application.systemLanguage = SystemLanguage.Japanese;
        Assert.Equal("Play", new StringTable().GetTranslationForLabel("text_play"));
        Application.systemLanguage = SystemLanguage.Turkish;
        Assert.Equal("Evet", new StringTable().Translate("[UI_YES]"));
    }

    static string Resources(string path) { return Path.Combine(AppContext.BaseDirectory, "Resources", path); }

    [Fact]
    public void EveryLabelIsMappedAndEveryStringIsInEachLanguage()
    {
        // Blank lines and lines starting with / are skipped. The rest split at the first colon
        // into label and value, so a value may itself hold colons, while a repeated label makes
        // ToDictionary throw.
        var map = File.ReadAllLines(Resources("Language/GCK_LabelsToStringsMap.txt"))
            .Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '/')
            .Select(l => l.Split(new[] { ':' }, 2)).ToDictionary(p => p[0].Trim(), p => p[1].Trim());

        // Every SpriteText of the UI prefab has an entry.
        string[] prefab = File.ReadAllLines(Resources("Prefabs/UI.prefab"));
        for (int i = 0; i < prefab.Length; i++)
        {
            if (!prefab[i].Trim().StartsWith("+SpriteText")) continue;
            // Walks up past the component lines starting with + or ~ to the owning object line,
            // whose first token, with quotes removed, is the label name.
            int owner = i - 1;
            while (prefab[owner].Trim().StartsWith("+") || prefab[owner].Trim().StartsWith("~")) owner--;
            string name = prefab[owner].Trim().Split(' ')[0].Trim('"');
            Assert.True(map.ContainsKey(name), "no label entry for " + name);
        }

        // Every id of the map and of the code is in every language, and translated.
        var ids = map.Values.Where(v => v.StartsWith("[")).Select(v => v.Trim('[', ']')).Concat(new[] {
            "UI_FACEBOOK_WALL_SCORE", "UI_FACEBOOK_WALL_CAPTION", "UI_POPUP_INTERNET", "UI_FB_INVITE_MSG",
            "GAME_CENTER_LOGIN_TITLE", "GAME_CENTER_LOGIN_MESSAGE", "UI_FB_SCORE", "UI_FB_LIKE", "UI_FB_INVITE" }).Distinct().ToList();
        var english = Strings("english");
        foreach (string language in new[] { "english", "french", "german", "indonesian", "italian", "portuguese", "spanish", "turkish" })
        {
            var strings = Strings(language);
            foreach (string id in ids)
            {
                Assert.True(strings.ContainsKey(id) && strings[id].Length > 0, language + " lacks " + id);
            }
            // More than half the ids must differ from English; with 40 ids, 40 / 2 is 20, so at
            // least 21 must be translated.
            if (language != "english")
                Assert.True(ids.Count(id => strings[id] != english[id]) > ids.Count / 2, language + " is mostly English");
        }
    }

    static System.Collections.Generic.Dictionary<string, string> Strings(string language)
    {
        var doc = new XmlDocument();
        doc.Load(Resources("Language/GCK_" + language + ".xml"));
        // Each entry element needs name and value children, and a repeated name makes ToDictionary
        // throw.
        return doc.GetElementsByTagName("entry").Cast<XmlNode>().ToDictionary(e => e["name"].InnerText, e => e["value"].InnerText);
    }
}

