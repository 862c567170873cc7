/*
 * Holds one language's UI strings as public fields plus a dictionary of hint texts, and static RES
 * points at the set in use. The language subclasses are created once as statics. Callers read
 * fields from RES or call getHintTextById, and spriteNameFor appends RES.languageSufix to a sprite
 * name. setLanguage reassigns RES and then has SBChapter update its chapter titles.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Audio;

namespace lanritor
{
    class AppResources
    {
		public string languageSufix;

		public string AgModeUnlock;
		public string Chapter1_Title;
		public string Chapter2_Title;
		public string Chapter3_Title;
		public string Chapter4_Title;
		public string Chapter5_Title;
		public string Chapter6_Title;
		public string ChapterUnlock;
		public string Loading;
		public string Menu_AntigravityLevel;
		public string Menu_Continue;
		public string Menu_Hightscore;
		public string Menu_Level;
		public string Menu_Menu;
		public string Menu_MusicOff;
		public string Menu_MusicOn;
		public string Menu_Restart;
		public string Menu_Resume;
		public string Menu_Retry;
		public string Menu_Score;
		public string Menu_SolutionTime;
		public string Menu_SoundOff;
		public string Menu_SoundOn;
		public string Menu_UnusedElements;
		public string Menu_AgMode;
		public string Menu_Besttime;
		public string Menu_HightscoreAward;
		public string MENU_Language;
		public string About;
		public string About_URL_EULA;
		public string About_URL_PP;
		public string About_URL_TOS;
		public string About_Button_EULA;
		public string About_Button_PP;
		public string About_Button_TOS;
		public string Exit_Message;
		public string Exit_Yes;
		public string Exit_No;
		public string Unlock_All_Chapters;
		public string No_Internet_Connection_Message;

		public static string spriteNameFor(string name)
		{
			return string.Format("{0}{1}", name, RES.languageSufix);
		}

		protected Dictionary<string, string> _hints=new Dictionary<string, string>();
		/// <summary>
		/// Argument order is value then key; adding the same key again overwrites the earlier text.
		/// </summary>
		protected void addHint(string val, string key)
		{
			_hints[key]=val;
		}
		public static void setLanguage(string str)
		{
			RES=en;
			// Runs after RES is reassigned, so the update sees the new instance.
			SBChapter.updateChapterTitles();
		}
		/// <summary>
		/// Unknown IDs are written to the console and returned unchanged, so callers get the ID
		/// text instead of null.
		/// </summary>
		public string getHintTextById(string stringID)
		{
			if(_hints.ContainsKey(stringID))
				return _hints[stringID];
			else
			{
				System.Console.WriteLine(stringID);
				return stringID;
			}
		}
		
		private static AppResourcesEn en = new AppResourcesEn();
		private static AppResourcesDe de = new AppResourcesDe();
		private static AppResourcesFr fr = new AppResourcesFr();
		private static AppResourcesEs es = new AppResourcesEs();
		private static AppResourcesIt it = new AppResourcesIt();

		/// <summary>
		/// Declared after the language statics, so en is already built when RES is set; moving this
		/// line above them would leave RES null.
		/// </summary>
		public static AppResources RES=en;
    }
}
