/*
 * Fills every user-facing text field of the shared AppResources base with Italian strings when
 * constructed. The fields include chapter titles, the hint catalogue, menu labels, the About
 * screen, the exit dialog and error messages. Nothing is computed; the constructor only assigns
 * values. Code elsewhere reads the fields through the base type.
 */
namespace lanritor
{
	internal class AppResourcesIt : AppResources
	{
		public AppResourcesIt ()
		{
			// Appended to resource file names to pick localized art. For example,
			// CCScene.createBackSprite loads "res/back_button_it.png" with this value.
			languageSufix = "_it";

			// The {0} placeholder is filled through String.Format, so the text must keep exactly
			// that token. A missing or extra index would change or break the formatted output.
			AgModeUnlock = "{0} stelle per sbloccare";

			Chapter1_Title = "1. oleodotto";
			Chapter2_Title = "2. allarme rosso";
			Chapter3_Title = "3. nutrili tutti !!!";
			Chapter4_Title = "4. l'arcobaleno";
			Chapter5_Title = "5. sottosopra";
			Chapter6_Title = "6. no suggerimento";

			// {0} receives the chapter to be completed, in the same String.Format style as
			// AgModeUnlock.
			ChapterUnlock = "completa il capitolo {0}";

			// Each call pairs an Italian text with a key string. Several texts are sentence
			// fragments, such as "il vento porterà", so they only read correctly when shown
			// together with the neighbouring hints.
			addHint ("restano 2 suggerimenti", "Hint_2_hints_remaining");
			addHint ("restano 3 suggerimenti", "Hint_3_hints_remaining");
			addHint ("dopo aver premuto il pulsante", "Hint_after_pressing_the_button");
			addHint ("e portalo qui", "Hint_and_deliver_it_here");
			addHint ("e invia il petrolio a destinazione", "Hint_and_direct_the_oil_towards_the_goal");
			addHint ("e più potente del rosso", "Hint_and_more_powerful_than_red");
			addHint ("il vento blu è più grande", "Hint_blue_wind_is_bigger");
			addHint ("combina 2 venti blu come mostrato", "Hint_combine_2_blue_winds_as_shown");
			addHint ("non dimenticare di cambiare la rotazione", "Hint_don_t_forget_to_change_it_s_rotation");
			addHint ("il pulsante di gravità", "Hint_gravity_button");
			addHint ("il petrolio a destinazione", "Hint_hold_the_oil_in_goal");
			addHint ("se non funziona,", "Hint_if_that_s_not_going_to_work");
			addHint ("se ti servono", "Hint_if_you_need_them");
			addHint ("se ti serve, l'ultimo suggerimento è qui", "Hint_if_you_need_the_final_hint_it_s_here");
			addHint ("inverte la gravità terrestre", "Hint_inverts_world_gravity");
			addHint ("sposta qui la piattaforma, invece", "Hint_move_the_platform_here_instead");
			addHint ("ora tocca di nuovo il condotto", "Hint_now_tap_the_pipe_again");
			addHint ("ora ci sono due creature da nutrire", "Hint_now_there_are_two_creatures_to_feed");
			addHint ("lubrifica il pulsante per farlo funzionare", "Hint_oil_the_button_to_turn_it_on");
			addHint ("solo se lubrificato", "Hint_only_when_oiled");
			addHint ("o usa '?' se hai problemi", "Hint_or_use_if_you_have_trouble");
			addHint ("disponilo e ruotalo come mostrato", "Hint_place_and_rotate_it_as_shown");
			addHint ("metti qui una piattaforma rotante", "Hint_place_a_rotating_platform_here");
			addHint ("disponi da solo altre piattaforme", "Hint_place_other_platforms_by_yourself");
			addHint ("metti la piattaforma qui", "Hint_place_platform_here");
			addHint ("metti qui la piattaforma per dividere il petrolio", "Hint_place_the_platform_here_to_split_the_oil");
			addHint ("ricordati dei suggerimenti", "Hint_remember_there_are_hints");
			addHint ("a volte devi prima colorare il petrolio", "Hint_sometimes_you_need_to_colour_the_oil_first");
			addHint ("premi ancora il pulsante '?' per un altro suggerimento", "Hint_tap_button_again_for_another_hint");
			addHint ("tocca il pulsante '?' per avere suggerimenti", "Hint_tap_button_to_give_you_hints");
			addHint ("tocca il condotto per fare uscire il petrolio", "Hint_tap_the_pipe_to_run_the_oil");
			addHint ("poi tocca il condotto", "Hint_then_tap_the_pipe");
			addHint ("ci sono altri 2 suggerimenti", "Hint_there_are_2_more_hints");
			addHint ("qui c'è l'inventario", "Hint_the_inventory_is_over_here");
			addHint ("l'ultimo suggerimento è qui", "Hint_the_last_hint_is_here");
			addHint ("l'elemento vento fa girare l'olio,", "Hint_the_wind_element_spins_the_oil");
			addHint ("il vento porterà", "Hint_the_wind_will");
			addHint ("questo pulsante funziona", "Hint_this_button_works");
			addHint ("la grande calamita", "Hint_this_is_the_big_magnet");
			addHint ("questa piattaforma fa in modo che il petrolio", "Hint_this_platfrom_will_cause_the_oil");
			addHint ("tocca e trascina una piattaforma nel livello", "Hint_touch_and_drag_a_platform_into_the_level");
			addHint ("per attirare il petrolio", "Hint_to_attract_the_oil");
			addHint ("per farlo scorrere fino all'obiettivo", "Hint_to_flow_into_the_goal");
			addHint ("per ottenere altre stelle", "Hint_to_get_more_stars");
			addHint ("usa meno elementi possibili", "Hint_use_as_few_elements_as_you_can");
			addHint ("usa la ventola per soffiare l'olio", "Hint_use_the_fan_to_blow_the_oil");
			addHint ("usa la calamita", "Hint_use_the_magnet");
			addHint ("puoi usare il magnete per trattenere", "Hint_you_can_use_the_magnet_to_hold");


			Loading = "caricamento...";
			Menu_AntigravityLevel = "livello antigravità";
			Menu_Continue = "continua";
			Menu_Hightscore = "record";
			Menu_Level = "livello";
			Menu_Menu = "menu";
			Menu_MusicOff = "musica no";
			Menu_MusicOn = "musica sì";
			Menu_Restart = "ricomincia";
			// Menu_Continue and Menu_Resume carry the same Italian word, so the two labels are
			// indistinguishable in this language.
			Menu_Resume = "continua";
			Menu_Retry = "riprova";
			Menu_Score = "punteggio";
			Menu_SolutionTime = "tempo impiegato";
			Menu_SoundOff = "suoni no";
			Menu_SoundOn = "suoni sì";
			Menu_UnusedElements = "elementi inutilizzati";
			Menu_AgMode = "modalità antigravità";
			Menu_Besttime = "miglior tempo!!!";
			Menu_HightscoreAward = "record!!!";




			MENU_Language = "italiano - it";

			About = "info";
			
			// The three About_URL_ entries match the About_Button_ labels below by suffix: EULA,
			// TOS and PP.
			About_URL_EULA = "http://legal.example/legalapp/mobileeula/US/it/GM/";
			About_URL_TOS = "http://legal.example/legalapp/WEBTERMS/US/it/PC/";
			About_URL_PP = "http://legal.example/legalapp/WEBPRIVACY/US/it/PC/";
			About_Button_EULA = "accordo di licenza";
			About_Button_PP = "politica sulla privacy";
			About_Button_TOS = "termini di servizio";

			Exit_Message = "Confermi di voler uscire?";
			Exit_Yes = "Si";
			Exit_No = "No";

			Unlock_All_Chapters = "sbloccare tutti";
			
			No_Internet_Connection_Message = "Spiacenti, non c'è connessione a internet. Riprovare più tardi.";
				
		}
	}
}
