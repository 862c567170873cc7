/*
 * Provides English, German, French and Spanish text for the game's interface as four subclasses of
 * AppResources, each doing all its work in a parameterless constructor that assigns inherited
 * string members and hint entries. Every constructor sets the same group of members: a language
 * suffix, chapter titles, two unlock messages with a {0} placeholder, the hint texts, menu labels,
 * about-page link and button text, exit-dialog text and a no-connection message. English and
 * German write hints into _hints through its indexer with the key first. French and Spanish call
 * addHint with the translated phrase first and the key second.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
    /// <summary>
    /// English text set, and the reference for which members and hint keys each language
    /// constructor fills. Adding a new inherited string means assigning it here and in the German,
    /// French and Spanish constructors, or those languages keep whatever value AppResources gives
    /// it.
    /// </summary>
    class AppResourcesEn : AppResources
    {


        /// <summary>
        /// C# runs the AppResources constructor before this body, so every value assigned below
        /// replaces whatever the base class set up for that member. The order of the assignments
        /// here does not matter, because no line reads a member that another line sets.
        /// </summary>
        public AppResourcesEn()
        {

            // English gets an empty suffix, while the other three classes use an underscore
            // followed by a two-letter code, such as "_de".
            languageSufix = "";

            // The {0} marker follows .NET composite formatting, so string.Format(AgModeUnlock, 12)
            // gives "12 stars to unlock". A translation must keep exactly one {0}, and no other
            // braces unless they are doubled, or formatting it throws a FormatException.
            AgModeUnlock = "{0} stars to unlock";
            // The chapter number is part of the title string itself, so each translation repeats
            // the "1." to "6." prefixes rather than having them added at runtime.
            Chapter1_Title = "1. big oil pipeline";
            Chapter2_Title = "2. red alert...";
            Chapter3_Title = "3. feed em all!";
            Chapter4_Title = "4. the rainbow";
            Chapter5_Title = "5. upside down";
            Chapter6_Title = "6. hintless holes";
            // This is formatted like AgModeUnlock: string.Format(ChapterUnlock, 3) gives "complete
            // chapter 3 to unlock".
            ChapterUnlock = "complete chapter {0} to unlock";

            // Hint entries are looked up by these key strings, not by their English text, so every
            // language must use identical keys. That includes spellings such as
            // Hint_this_platfrom_will_cause_the_oil and Hint_don_t_forget_to_change_it_s_rotation,
            // which must be copied exactly as written.
            _hints["Hint_2_hints_remaining"] = "2 hints remaining";
            _hints["Hint_3_hints_remaining"] = "3 hints remaining";
            _hints["Hint_after_pressing_the_button"] = "after pressing the button";
            _hints["Hint_and_deliver_it_here"] = "and deliver it here";
            // Several values begin with "and", "then", "to" or "if", and some end in a comma. They
            // read as fragments of a longer sentence, so a translation has to keep each piece able
            // to join the one it follows, not stand as a full sentence.
            _hints["Hint_and_direct_the_oil_towards_the_goal"] = "and direct the oil towards the goal";
            _hints["Hint_and_more_powerful_than_red"] = "and more powerful than red";
            _hints["Hint_blue_wind_is_bigger"] = "blue wind is bigger";
            _hints["Hint_combine_2_blue_winds_as_shown"] = "combine 2 blue winds as shown";
            _hints["Hint_don_t_forget_to_change_it_s_rotation"] = "don't forget to change it's rotation";
            _hints["Hint_gravity_button"] = "gravity button";
            _hints["Hint_hold_the_oil_in_goal"] = "hold the oil in goal";
            _hints["Hint_if_that_s_not_going_to_work"] = "if that's not going to work";
            _hints["Hint_if_you_need_them"] = "if you need them";
            _hints["Hint_if_you_need_the_final_hint_it_s_here"] = "if you need the final hint it's here";
            _hints["Hint_inverts_world_gravity"] = "inverts world gravity";
            _hints["Hint_move_the_platform_here_instead"] = "move the platform here instead";
            _hints["Hint_now_tap_the_pipe_again"] = "now tap the pipe again";
            _hints["Hint_now_there_are_two_creatures_to_feed"] = "now there are two creatures to feed";
            _hints["Hint_oil_the_button_to_turn_it_on"] = "oil the button to turn it on";
            _hints["Hint_only_when_oiled"] = "only when oiled";
            // The '?' in single quotes names the hint button in the text. Single quotes need no
            // escaping inside a C# string literal, and other hint texts below use the same form.
            _hints["Hint_or_use_if_you_have_trouble"] = "or use '?' if you have trouble";
            _hints["Hint_place_and_rotate_it_as_shown"] = "place and rotate it as shown";
            _hints["Hint_place_a_rotating_platform_here"] = "place a rotating platform here";
            _hints["Hint_place_other_platforms_by_yourself"] = "place other platforms by yourself";
            _hints["Hint_place_platform_here"] = "place platform here";
            _hints["Hint_place_the_platform_here_to_split_the_oil"] = "place the platform here to split the oil";
            _hints["Hint_remember_there_are_hints"] = "remember there are hints";
            _hints["Hint_sometimes_you_need_to_colour_the_oil_first"] = "sometimes you need to colour the oil first";
            _hints["Hint_tap_button_again_for_another_hint"] = "tap '?' button again for another hint";
            _hints["Hint_tap_button_to_give_you_hints"] = "tap '?' button to give you hints";
            _hints["Hint_tap_the_pipe_to_run_the_oil"] = "tap the pipe to run the oil";
            _hints["Hint_then_tap_the_pipe"] = "then tap the pipe";
            _hints["Hint_there_are_2_more_hints"] = "there are 2 more hints";
            _hints["Hint_the_inventory_is_over_here"] = "the inventory is over here";
            _hints["Hint_the_last_hint_is_here"] = "the last hint is here";
            // The trailing comma is part of the text, which marks this entry as the first half of
            // a phrase that continues in another hint.
            _hints["Hint_the_wind_element_spins_the_oil"] = "the wind element spins the oil,";
            // A bare fragment with no object. The translations complete it with their own verb
            // ("retiendra", "sostendrá"), so the words a fragment holds can differ between
            // languages as long as the joined phrase reads right.
            _hints["Hint_the_wind_will"] = "the wind will";
            _hints["Hint_this_button_works"] = "this button works";
            _hints["Hint_this_is_the_big_magnet"] = "this is the big magnet";
            _hints["Hint_this_platfrom_will_cause_the_oil"] = "this platform will cause the oil";
            _hints["Hint_touch_and_drag_a_platform_into_the_level"] = "touch and drag a platform into the level";
            _hints["Hint_to_attract_the_oil"] = "to attract the oil";
            _hints["Hint_to_flow_into_the_goal"] = "to flow into the goal";
            _hints["Hint_to_get_more_stars"] = "to get more stars";
            _hints["Hint_use_as_few_elements_as_you_can"] = "use as few elements as you can";
            _hints["Hint_use_the_fan_to_blow_the_oil"] = "use the fan to blow the oil";
            _hints["Hint_use_the_magnet"] = "use the magnet";
            _hints["Hint_you_can_use_the_magnet_to_hold"] = "you can use the magnet to hold";


            //MENU
            Loading = "loading...";
            // Menu labels are all lower case, matching the chapter titles and hints. The dialog
            // texts further down use sentence case, so new menu entries should follow the
            // lower-case pattern.
            Menu_AntigravityLevel = "antigravity level";
            Menu_Continue = "continue";
            Menu_Hightscore = "highscore";
            Menu_Level = "level";
            Menu_Menu = "menu";
            // The music and sound on/off labels come in pairs, each holding one of the two states,
            // so both halves of a pair need a translation.
            Menu_MusicOff = "music off";
            Menu_MusicOn = "music on";
            Menu_Restart = "restart";
            Menu_Resume = "resume";
            Menu_Retry = "retry";
            Menu_Score = "score";
            Menu_SolutionTime = "solution time";
            Menu_SoundOff = "sound off";
            Menu_SoundOn = "sound on";
            Menu_UnusedElements = "unused elements";
            Menu_AgMode = "antigravity mode";
            // Menu_Besttime and Menu_HightscoreAward are award banners, which is why they carry
            // exclamation marks that the plain Menu_Hightscore and Menu_SolutionTime labels do
            // not.
            Menu_Besttime = "best time!!!";
            Menu_HightscoreAward = "highscore!!!";
            // The language label holds both the language's own name and its code, so it reads the
            // same way whichever language is active.
            MENU_Language = "english - en";
            About = "about";
            // The three About_URL values are link strings, not display text. Across the four
            // classes they differ only in the language path segment, so a new language copies this
            // shape with its own segment.
            About_URL_EULA = "http://tos.publisher.example/legalapp/mobileeula/US/en/GM/";
            About_URL_TOS = "http://tos.publisher.example/legalapp/WEBTERMS/US/en/PC/";
            About_URL_PP = "http://tos.publisher.example/legalapp/WEBPRIVACY/US/en/PC/";
            // The About_Button values are the visible captions for the three About_URL links
            // assigned just above. Each caption goes with the link of the same suffix: EULA, PP or
            // TOS.
            About_Button_EULA = "eula ";
            About_Button_PP = "privacy policy";
            About_Button_TOS = "terms of service";

            // The exit confirmation uses sentence case and ends with a question mark, unlike the
            // lower-case menu labels, and Exit_Yes and Exit_No are its two answers.
            Exit_Message = "Are you sure you wish to exit?";
            Exit_Yes = "Yes";
            Exit_No = "No";
            Unlock_All_Chapters = "unlock all";
            // A full sentence in normal case. It is the only message here about network state, so
            // each language supplies its own complete wording.
            No_Internet_Connection_Message = "Sorry, there's no internet connection available. Please try again later.";

        }
    }
    /// <summary>
    /// German text set, with the same members assigned as in AppResourcesEn and hints written
    /// straight into _hints in the same way.
    /// </summary>
    class AppResourcesDe : AppResources
    {
        /// <summary>
        /// As with the English class, the base constructor has already run, and every member below
        /// overwrites its inherited value with the German string.
        /// </summary>
        public AppResourcesDe()
        {

            //TEXT
            languageSufix = "_de";

            // Keeps the single {0} placeholder, so string.Format(AgModeUnlock, 12) gives "12
            // sterne zum freischalten".
            AgModeUnlock = "{0} sterne zum freischalten";
            Chapter1_Title = "1. große öl-pipeline";
            Chapter2_Title = "2. alarmstufe rot";
            Chapter3_Title = "3. füttere sie alle";
            Chapter4_Title = "4. der regenbogen";
            Chapter5_Title = "5. auf dem kopf";
            Chapter6_Title = "6. spurlose löcher";
            // The German wording differs from the English, but formatting still works the same:
            // string.Format(ChapterUnlock, 3) gives "beenden kapitel 3".
            ChapterUnlock = "beenden kapitel {0}";

            // Each key here matches its English counterpart character for character. Only the
            // assigned text changes, so lookups by key find the German phrase wherever the English
            // one would be found.
            _hints["Hint_2_hints_remaining"] = "du hast noch 2 tipps";
            _hints["Hint_3_hints_remaining"] = "du hast noch 3 tipps";
            _hints["Hint_after_pressing_the_button"] = "nachdem der knopf gedrückt wurde";
            _hints["Hint_and_deliver_it_here"] = "und liefere es hierhin";
            _hints["Hint_and_direct_the_oil_towards_the_goal"] = "und leite das öl zum ziel";
            _hints["Hint_and_more_powerful_than_red"] = "und stärker als der rote";
            _hints["Hint_blue_wind_is_bigger"] = "blauer wind ist größer";
            _hints["Hint_combine_2_blue_winds_as_shown"] = "kombiniere zwei blaue winde";
            _hints["Hint_don_t_forget_to_change_it_s_rotation"] = "vergiss nicht seine drehrichtung zu ändern";
            _hints["Hint_gravity_button"] = "schwerkraft-schalter";
            _hints["Hint_hold_the_oil_in_goal"] = "halte des öl im ziel";
            _hints["Hint_if_that_s_not_going_to_work"] = "falls das nicht funktioniert";
            _hints["Hint_if_you_need_them"] = "falls du sie brauchst";
            _hints["Hint_if_you_need_the_final_hint_it_s_here"] = "der letzte tipp ist hier";
            _hints["Hint_inverts_world_gravity"] = "kehrt die schwerkraft um";
            _hints["Hint_move_the_platform_here_instead"] = "bewege die plattform besser hierher";
            _hints["Hint_now_tap_the_pipe_again"] = "tippe erneut auf die leitung";
            _hints["Hint_now_there_are_two_creatures_to_feed"] = "jetzt gibt es zwei wesen zu füttern";
            _hints["Hint_oil_the_button_to_turn_it_on"] = "öle den schalter, um ihn einzuschalten";
            _hints["Hint_only_when_oiled"] = "nur wenn er geölt ist";
            _hints["Hint_or_use_if_you_have_trouble"] = "oder benutze den '?'-knopf wenn du probleme hast";
            _hints["Hint_place_and_rotate_it_as_shown"] = "platziere und drehe es wie im beispiel";
            _hints["Hint_place_a_rotating_platform_here"] = "platziere die sich drehende plattform hier";
            _hints["Hint_place_other_platforms_by_yourself"] = "platziere die anderen plattformen selbst";
            _hints["Hint_place_platform_here"] = "platziere die plattform hier";
            _hints["Hint_place_the_platform_here_to_split_the_oil"] = "platziere die plattform um das öl zu teilen";
            _hints["Hint_remember_there_are_hints"] = "vergiss nicht die tipps";
            _hints["Hint_sometimes_you_need_to_colour_the_oil_first"] = "manchmal muss man das öl zuerst färben";
            _hints["Hint_tap_button_again_for_another_hint"] = "tippe für weitere tipps erneut auf den '?'-knopf";
            _hints["Hint_tap_button_to_give_you_hints"] = "drücke auf den '?'-knopf für tipps";
            _hints["Hint_tap_the_pipe_to_run_the_oil"] = "tippe auf die leitung damit das öl fließt";
            _hints["Hint_then_tap_the_pipe"] = "und tippe auf die leitung";
            _hints["Hint_there_are_2_more_hints"] = "du hast noch zwei tipps frei";
            _hints["Hint_the_inventory_is_over_here"] = "das inventar befindet sich hier";
            _hints["Hint_the_last_hint_is_here"] = "der letzte tipp ist hier";
            // Like the English entry, the value ends with a comma because it is the first half of
            // a phrase continued in another hint.
            _hints["Hint_the_wind_element_spins_the_oil"] = "das wind-element wirbelt das öl,";
            _hints["Hint_the_wind_will"] = "der wind wird";
            _hints["Hint_this_button_works"] = "dieser knopf funktioniert,";
            _hints["Hint_this_is_the_big_magnet"] = "das ist der große magnet";
            _hints["Hint_this_platfrom_will_cause_the_oil"] = "diese plattform lässt das öl";
            _hints["Hint_touch_and_drag_a_platform_into_the_level"] = "berühre und ziehe die plattform in den level";
            _hints["Hint_to_attract_the_oil"] = "um das öl anzuziehen";
            _hints["Hint_to_flow_into_the_goal"] = "um ins ziel zu fließen";
            _hints["Hint_to_get_more_stars"] = "um mehr sterne zu bekommen";
            _hints["Hint_use_as_few_elements_as_you_can"] = "benutze so wenige elemente, wie möglich";
            _hints["Hint_use_the_fan_to_blow_the_oil"] = "benutze den ventilator, um das öl wegzupusten";
            _hints["Hint_use_the_magnet"] = "nutze den magneten,";
            _hints["Hint_you_can_use_the_magnet_to_hold"] = "du kannst den magneten zum halten benutzen";

            //MENU
            Loading = "lade...";
            // German menu labels follow the English list member for member, with compound words
            // joined by a hyphen as in "antischwerkraft-level".
            Menu_AntigravityLevel = "antischwerkraft-level";
            Menu_Continue = "weiter";
            Menu_Hightscore = "rekord";
            Menu_Level = "level";
            Menu_Menu = "menü";
            Menu_MusicOff = "musik aus";
            Menu_MusicOn = "musik an";
            Menu_Restart = "neustart";
            Menu_Resume = "fortsetzen";
            Menu_Retry = "erneut";
            Menu_Score = "punkte";
            Menu_SolutionTime = "lösungszeit";
            Menu_SoundOff = "sound aus";
            Menu_SoundOn = "sound ein";
            Menu_UnusedElements = "nicht benutzte elemente";
            Menu_AgMode = "antischwerkraft";
            Menu_Besttime = "beste zeit!!!";
            Menu_HightscoreAward = "rekord!!!";

            // Follows the same "name - code" pattern as the English language label.
            MENU_Language = "deutsch - de";
            About = "über";

            // Same link structure as the English class, with the language segment switched to
            // German.
            About_URL_EULA = "http://tos.publisher.example/legalapp/mobileeula/US/de/GM/";
            About_URL_TOS = "http://tos.publisher.example/legalapp/WEBTERMS/US/de/PC/";
            About_URL_PP = "http://tos.publisher.example/legalapp/WEBPRIVACY/US/de/PC/";
            // The German captions are shortened with periods and hyphens, while the English
            // captions are written out in full. The About_Button values are display text only, so
            // shortening them does not affect the links above.
            About_Button_EULA = "endben.-liz.-vertr.";
            About_Button_PP = "datensch.-richtl.";
            About_Button_TOS = "nutz.-bed.";

            // The German dialog text keeps the sentence case of the English one, and Ja/Nein stand
            // for Exit_Yes and Exit_No.
            Exit_Message = "Wirklich beenden?";
            Exit_Yes = "Ja";
            Exit_No = "Nein";
            Unlock_All_Chapters = "entsperren alle";
            No_Internet_Connection_Message = "Leider gibt es keine Internet-Verbindung. Bitte versuchen Sie es später erneut.";
        }
    }
    /// <summary>
    /// French text set, assigning the same members as the English and German classes, but filling
    /// hints through addHint instead of the _hints indexer.
    /// </summary>
    class AppResourcesFr : AppResources
    {
        /// <summary>
        /// As in the other classes, the base constructor runs before this body, and every
        /// assignment below replaces the inherited value for the French strings.
        /// </summary>
        public AppResourcesFr()
        {

            //TEXT
            languageSufix = "_fr";

            // Keeps one {0}, so string.Format(AgModeUnlock, 12) gives "12 étoiles pour débloquer".
            AgModeUnlock = "{0} étoiles pour débloquer";
            Chapter1_Title = "1. pipe de pétrole";
            Chapter2_Title = "2. alerte rouge...";
            Chapter3_Title = "3. alimentez-les!";
            Chapter4_Title = "4. l'arc-en-ciel";
            Chapter5_Title = "5. à l'envers...";
            Chapter6_Title = "6. sans astuce";
            ChapterUnlock = "complète le chapitre {0}";

            // The argument order is the reverse of the indexer form used above: the French phrase
            // comes first and the Hint_ key second. When copying an entry from the English or
            // German block, both strings have to be swapped into this order.
            addHint("2 indices restant", "Hint_2_hints_remaining");
            addHint("3 indices restant", "Hint_3_hints_remaining");
            addHint("après avoir appuyé sur la touche", "Hint_after_pressing_the_button");
            addHint("et amène-le jusqu'ici", "Hint_and_deliver_it_here");
            addHint("et dirige le pétrole vers le but", "Hint_and_direct_the_oil_towards_the_goal");
            addHint("et plus puissant que le rouge", "Hint_and_more_powerful_than_red");
            addHint("le vent bleu est plus fort", "Hint_blue_wind_is_bigger");
            addHint("combine 2 vents bleus", "Hint_combine_2_blue_winds_as_shown");
            addHint("n'oublie pas de changer son orientation", "Hint_don_t_forget_to_change_it_s_rotation");
            addHint("le bouton gravité", "Hint_gravity_button");
            addHint("garde le pétrole dans l'objectif", "Hint_hold_the_oil_in_goal");
            addHint("si ça ne fonctionne pas", "Hint_if_that_s_not_going_to_work");
            addHint("au besoin", "Hint_if_you_need_them");
            addHint("le dernier indice est ici au besoin", "Hint_if_you_need_the_final_hint_it_s_here");
            addHint("inverse la gravité du monde", "Hint_inverts_world_gravity");
            addHint("déplace plutôt la plate-forme ici", "Hint_move_the_platform_here_instead");
            addHint("maintenant touche encore le tuyau", "Hint_now_tap_the_pipe_again");
            addHint("il y a maintenant 2 créatures à nourrir", "Hint_now_there_are_two_creatures_to_feed");
            addHint("alimente le bouton pour l'activer", "Hint_oil_the_button_to_turn_it_on");
            addHint("seulement quand il est alimenté", "Hint_only_when_oiled");
            addHint("ou utilise '?' en cas de problème", "Hint_or_use_if_you_have_trouble");
            addHint("oriente comme indiqué", "Hint_place_and_rotate_it_as_shown");
            addHint("place une plate-forme tournante ici", "Hint_place_a_rotating_platform_here");
            addHint("place d'autres plates-formes toi-même", "Hint_place_other_platforms_by_yourself");
            addHint("place une plate-forme ici", "Hint_place_platform_here");
            addHint("place la plate-forme pour diviser le pétrole", "Hint_place_the_platform_here_to_split_the_oil");
            addHint("souviens-toi qu'il y a des indices", "Hint_remember_there_are_hints");
            addHint("tu dois parfois colorer le pétrole d'abord", "Hint_sometimes_you_need_to_colour_the_oil_first");
            addHint("touche encore le bouton '?' pour un autre indice", "Hint_tap_button_again_for_another_hint");
            addHint("touche le bouton '?' pour des indices", "Hint_tap_button_to_give_you_hints");
            addHint("touche le tuyau pour ouvrir les vannes du pétrole", "Hint_tap_the_pipe_to_run_the_oil");
            addHint("ensuite touche le tuyau", "Hint_then_tap_the_pipe");
            addHint("encore 2 indices restant", "Hint_there_are_2_more_hints");
            addHint("l'inventaire est ici", "Hint_the_inventory_is_over_here");
            addHint("le dernier indice est ici", "Hint_the_last_hint_is_here");
            // The trailing comma is kept inside the text, so the French fragment joins its
            // continuation the same way the English one does.
            addHint("l'élément vent fait tourner le pétrole,", "Hint_the_wind_element_spins_the_oil");
            addHint("le vent retiendra", "Hint_the_wind_will");
            addHint("ce bouton fonctionne", "Hint_this_button_works");
            addHint("voici le gros aimant", "Hint_this_is_the_big_magnet");
            addHint("cette plate-forme fera couler", "Hint_this_platfrom_will_cause_the_oil");
            addHint("glisse et dépose une plate-forme dans le niveau", "Hint_touch_and_drag_a_platform_into_the_level");
            addHint("pour attirer le pétrole", "Hint_to_attract_the_oil");
            // The French phrase carries "le pétrole", the subject that the English hint places in
            // a neighbouring fragment. Fragments can regroup words across keys as long as the
            // joined phrases read correctly.
            addHint("le pétrole dans l'objectif", "Hint_to_flow_into_the_goal");
            addHint("afin d'obtenir plus d'étoiles", "Hint_to_get_more_stars");
            addHint("utilise le moins d'éléments possible", "Hint_use_as_few_elements_as_you_can");
            addHint("user le ventilateur pour souffler le pétrole", "Hint_use_the_fan_to_blow_the_oil");
            addHint("utilise l'aimant", "Hint_use_the_magnet");
            addHint("tu peux utiliser l'aimant pour tenir", "Hint_you_can_use_the_magnet_to_hold");

            //MENU
            Loading = "chargement...";
            // French menu labels assign the same members as the English list. Menu_Continue and
            // Menu_Resume both hold "continuer", so two separate menu members can share the same
            // text.
            Menu_AntigravityLevel = "niveau anti-gravité";
            Menu_Continue = "continuer";
            Menu_Hightscore = "meilleur score";
            Menu_Level = "niveau";
            Menu_Menu = "menu";
            Menu_MusicOff = "musique non";
            Menu_MusicOn = "musique oui";
            Menu_Restart = "redémarrer";
            Menu_Resume = "continuer";
            Menu_Retry = "réessayer";
            Menu_Score = "score";
            Menu_SolutionTime = "temps écoulé";
            Menu_SoundOff = "sons non";
            Menu_SoundOn = "sons oui";
            Menu_UnusedElements = "éléments inutilisés";
            Menu_AgMode = "mode anti-gravité";
            // Menu_Besttime and Menu_HightscoreAward hold the same French text, which is allowed
            // because each member is read on its own.
            Menu_Besttime = "meilleur!!!";
            Menu_HightscoreAward = "meilleur!!!";
            MENU_Language = "français - fr";
            About = "infos";
            // Same link structure as the other classes, with the language segment set to French.
            About_URL_EULA = "http://tos.publisher.example/legalapp/mobileeula/US/fr/GM/";
            About_URL_TOS = "http://tos.publisher.example/legalapp/WEBTERMS/US/fr/PC/";
            About_URL_PP = "http://tos.publisher.example/legalapp/WEBPRIVACY/US/fr/PC/";
            About_Button_EULA = "cluf ";
            About_Button_PP = "confidentialité";
            About_Button_TOS = "conditions";

            // French confirmation text in sentence case, with Oui/Non for Exit_Yes and Exit_No.
            Exit_Message = "Etes-vous sûr(e) de vouloir quitter?";
            Exit_Yes = "Oui";
            Exit_No = "Non";
            Unlock_All_Chapters = "déverrouiller";
            // The French no-connection message is a full sentence, like its English and German
            // counterparts.
            No_Internet_Connection_Message = "Désolé, il n'y a pas de connexion internet. S'il vous plaît réessayer plus tard.";
    }
    }
    /// <summary>
    /// Spanish text set, built the same way as the French one, with addHint calls for the hints and
    /// direct assignments for everything else.
    /// </summary>
    class AppResourcesEs : AppResources
    {
        /// <summary>
        /// The base AppResources constructor runs first, and every member assigned below overwrites
        /// its inherited value with Spanish text.
        /// </summary>
        public AppResourcesEs()
        {

            //TEXT
            languageSufix = "_es";

            // Keeps one {0}, so string.Format(AgModeUnlock, 12) gives "12 estrellas para
            // desbloquear".
            AgModeUnlock = "{0} estrellas para desbloquear";
            Chapter1_Title = "1. tubería de óleo";
            Chapter2_Title = "2. alerta roja...";
            Chapter3_Title = "3. dales de comer!";
            Chapter4_Title = "4. el arcoíris";
            Chapter5_Title = "5. patas arriba";
            Chapter6_Title = "6. sin pistas";
            ChapterUnlock = "completa el capítulo {0}";


            // Same argument order as in the French class: the Spanish phrase first, then the Hint_
            // key that matches the English and German blocks.
            addHint("2 pistas restantes", "Hint_2_hints_remaining");
            addHint("3 pistas restantes", "Hint_3_hints_remaining");
            addHint("después de pulsar el botón", "Hint_after_pressing_the_button");
            addHint("y entrégalo aquí", "Hint_and_deliver_it_here");
            addHint("y dirige el petróleo hacia el objetivo", "Hint_and_direct_the_oil_towards_the_goal");
            addHint("y más poderoso que el rojo", "Hint_and_more_powerful_than_red");
            addHint("el viento azul es mayor", "Hint_blue_wind_is_bigger");
            addHint("combina 2 vientos azules", "Hint_combine_2_blue_winds_as_shown");
            addHint("no olvides cambiar su rotación", "Hint_don_t_forget_to_change_it_s_rotation");
            addHint("el botón de la gravedad", "Hint_gravity_button");
            addHint("el petróleo en el objetivo", "Hint_hold_the_oil_in_goal");
            addHint("si eso no funciona,", "Hint_if_that_s_not_going_to_work");
            addHint("por si los necesitas", "Hint_if_you_need_them");
            addHint("si necesitas la pista final está aquí", "Hint_if_you_need_the_final_hint_it_s_here");
            addHint("invierte la gravedad del mundo", "Hint_inverts_world_gravity");
            addHint("mueve entonces la plataforma aquí", "Hint_move_the_platform_here_instead");
            addHint("ahora, toca la tubería de nuevo", "Hint_now_tap_the_pipe_again");
            addHint("ahora hay dos criaturas que alimentar", "Hint_now_there_are_two_creatures_to_feed");
            addHint("engrasa el botón para encenderlo", "Hint_oil_the_button_to_turn_it_on");
            addHint("solo cuando está engrasado", "Hint_only_when_oiled");
            // The '?' stays in the text so the button it names looks the same in every language.
            addHint("o usa '?' si tienes problemas", "Hint_or_use_if_you_have_trouble"); 
            addHint("coloca y rota como se muestra", "Hint_place_and_rotate_it_as_shown");
            addHint("coloca una plataforma giratoria", "Hint_place_a_rotating_platform_here");
            addHint("mueve otras plataformas por ti mismo", "Hint_place_other_platforms_by_yourself");
            addHint("coloca la plataforma aquí,", "Hint_place_platform_here");
            addHint("mueve la plataforma para separar el petróleo", "Hint_place_the_platform_here_to_split_the_oil");
            addHint("recuerda que hay más pistas", "Hint_remember_there_are_hints");
            addHint("a veces necesitas colorear el petróleo primero", "Hint_sometimes_you_need_to_colour_the_oil_first");
            addHint("toca el botón '?' de nuevo para otra pista", "Hint_tap_button_again_for_another_hint");
            addHint("toca el botón '?' para conseguir pistas", "Hint_tap_button_to_give_you_hints");
            addHint("toca la tubería para que el petróleo fluya", "Hint_tap_the_pipe_to_run_the_oil");
            addHint("luego toca la tubería", "Hint_then_tap_the_pipe");
            addHint("hay 2 pistas más", "Hint_there_are_2_more_hints");
            addHint("el inventario está por aquí", "Hint_the_inventory_is_over_here");
            addHint("la última pista está aquí", "Hint_the_last_hint_is_here");
            // As in the other languages, the trailing comma marks this phrase as continued in
            // another hint fragment.
            addHint("el viento hace girar el petróleo,", "Hint_the_wind_element_spins_the_oil");
            addHint("el viento sostendrá", "Hint_the_wind_will");
            addHint("este botón funciona", "Hint_this_button_works");
            addHint("este es el gran imán", "Hint_this_is_the_big_magnet");
            addHint("esta plataforma hará que el petróleo", "Hint_this_platfrom_will_cause_the_oil");
            addHint("toca y arrastra una plataforma al nivel", "Hint_touch_and_drag_a_platform_into_the_level");
            addHint("para atraer el petróleo", "Hint_to_attract_the_oil");
            // This fragment starts with the verb that completes "esta plataforma hará que el
            // petróleo", so the two keys have to be translated together to join into one phrase.
            addHint("fluya dentro del objetivo", "Hint_to_flow_into_the_goal");
            addHint("para conseguir más estrellas", "Hint_to_get_more_stars");
            addHint("usa tan pocos elementos como puedas", "Hint_use_as_few_elements_as_you_can");
            addHint("usa el ventilador para soplar el petróleo", "Hint_use_the_fan_to_blow_the_oil");
            addHint("usa el imán", "Hint_use_the_magnet");
            addHint("puedes usar el imán para sostener", "Hint_you_can_use_the_magnet_to_hold");

            //MENU
            Loading = "cargando...";
            // Spanish menu labels assign the same members as the English list, and Menu_Continue
            // and Menu_Resume share "continuar" as in the French class.
            Menu_AntigravityLevel = "nivel antigravedad";
            Menu_Continue = "continuar";
            Menu_Hightscore = "récord";
            Menu_Level = "nivel";
            Menu_Menu = "menú";
            Menu_MusicOff = "música no";
            Menu_MusicOn = "música sí";
            Menu_Restart = "reiniciar";
            Menu_Resume = "continuar";
            Menu_Retry = "reintentar";
            Menu_Score = "puntuación";
            Menu_SolutionTime = "tiempo";
            Menu_SoundOff = "sonido no";
            Menu_SoundOn = "sonido sí";
            Menu_UnusedElements = "elementos sin usar";
            Menu_AgMode = "modo antigravedad";
            Menu_Besttime = "mejor tiempo!";
            Menu_HightscoreAward = "récord!";
            MENU_Language = "español - es";
            About = "acerca de";
            // Same link structure as the other classes, with the language segment set to Spanish.
            About_URL_EULA = "http://tos.publisher.example/legalapp/mobileeula/US/es/GM/";
            About_URL_TOS = "http://tos.publisher.example/legalapp/WEBTERMS/US/es/PC/";
            About_URL_PP = "http://tos.publisher.example/legalapp/WEBPRIVACY/US/es/PC/";
            About_Button_EULA = "licencia de usuario";
            About_Button_PP = "privacidad";
            About_Button_TOS = "t. de servicio";

            // The Spanish question opens with "¿", which is part of the literal like any other
            // character.
            Exit_Message = "¿Estás seguro de que quieres salir?";
            Exit_Yes = "Sí";
            Exit_No = "No";
            Unlock_All_Chapters = "desbloquear";
            // Spanish no-connection message, assigned last, and like the other classes it is the
            // final member this constructor sets.
            No_Internet_Connection_Message = "Lo sentimos, no hay conexión a internet. Por favor, inténtelo de nuevo más tarde.";
        }
    }

}
