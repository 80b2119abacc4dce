/// <summary>
/// Collects the program's folder paths as compile-time string constants, so code names a folder by
/// identifier instead of retyping its path. Each identifier is its value with every slash replaced
/// by an underscore. Underscores already in a folder name stay, so a name cannot always be turned
/// back into a path by swapping underscores for slashes, as page_note shows. Values fall into
/// per-song folders under songdata/dance, audio folders under songdata/danceaudio, numbered
/// songdata/touch and songdata/touchsonglist entries, and page note artwork under artworks/ui. The
/// class has no members besides these constants, and their declaration order follows no scheme.
/// </summary>
public class BD {
    /// <summary>
    /// Dance folder names start with an underscore, so the slash before them plus that underscore
    /// gives the double underscore in the identifier:
    /// songdata/dance/_thatpower/assets/common/coaches becomes
    /// songdata_dance__thatpower_assets_common_coaches. A new entry has to be named the same way,
    /// or a search for a folder by its derived identifier will miss it.
    /// </summary>
    public const string songdata_dance__thatpower_assets_common_coaches = "songdata/dance/_thatpower/assets/common/coaches";
    /// <summary>
    /// Touch song list entries here run song_0 through song_11, twelve in all, declared out of
    /// order, so song_2 sits far from song_0 and song_1. Constants cannot be indexed, so code that
    /// needs entry n by number must build "songdata/touchsonglist/song_" + n, which yields the same
    /// text as the matching constant for n from 0 to 11.
    /// </summary>
    public const string songdata_touchsonglist_song_2 = "songdata/touchsonglist/song_2";
    /// <summary>
    /// A song's data/moves and data/classifiers entries share the prefix songdata/dance/_name/data,
    /// so one can be reached from the other by replacing the last folder: moves becomes
    /// classifiers, giving the value of songdata_dance__jdcbarbarbar_data_classifiers.
    /// </summary>
    public const string songdata_dance__jdcbarbarbar_data_moves = "songdata/dance/_jdcbarbarbar/data/moves";
    public const string songdata_touchsonglist_song_8 = "songdata/touchsonglist/song_8";
    /// <summary>
    /// Under a song's assets folder the entries are app, img, web and common/coaches. Every value
    /// stops at the folder with no trailing slash or file extension, so a caller appending a file
    /// name has to add the separator itself, as in value + "/" + file.
    /// </summary>
    public const string songdata_dance__jdcpeiplay_assets_app = "songdata/dance/_jdcpeiplay/assets/app";
    /// <summary>
    /// main lies directly under the song folder, beside assets and data rather than inside either
    /// of them; like every value here it uses forward slashes whatever the platform.
    /// </summary>
    public const string songdata_dance__jdcpeiplay_main = "songdata/dance/_jdcpeiplay/main";
    public const string songdata_dance__timberdlc_main = "songdata/dance/_timberdlc/main";
    public const string songdata_dance__animals_assets_img = "songdata/dance/_animals/assets/img";
    public const string songdata_dance__dancingdivachn_assets_app = "songdata/dance/_dancingdivachn/assets/app";
    /// <summary>
    /// Page note artwork is split first by screen, 1st_screen or 2nd_screen, then by kind. Only
    /// 1st_screen/normal is split again into old and new, whose partner is
    /// artworks_ui_page_note_1st_screen_normal_new, and the bare 1st_screen/normal folder has no
    /// constant of its own.
    /// </summary>
    public const string artworks_ui_page_note_1st_screen_normal_old = "artworks/ui/page_note/1st_screen/normal/old";
    public const string songdata_dance__animals_data_classifiers = "songdata/dance/_animals/data/classifiers";
    public const string songdata_dance__jdccowboysbusy_data_classifiers = "songdata/dance/_jdccowboysbusy/data/classifiers";
    public const string songdata_dance__jdcbarbarbar_assets_app = "songdata/dance/_jdcbarbarbar/assets/app";
    /// <summary>
    /// Audio folders under songdata/danceaudio have no leading underscore, so this identifier has a
    /// single underscore: its value is songdata/danceaudio/jdcpeiplay, while the dance folder with
    /// the matching name is songdata/dance/_jdcpeiplay. Converting between the two means adding or
    /// dropping that underscore as well as swapping danceaudio for dance.
    /// </summary>
    public const string songdata_danceaudio_jdcpeiplay = "songdata/danceaudio/jdcpeiplay";
    public const string songdata_danceaudio_jdcsogood = "songdata/danceaudio/jdcsogood";
    public const string songdata_dance__animals_assets_web = "songdata/dance/_animals/assets/web";
    public const string songdata_dance__jdcgrowl_assets_app = "songdata/dance/_jdcgrowl/assets/app";
    /// <summary>
    /// All values are lower case, so on a case-sensitive file system a path built with other
    /// casing, such as _JDCSummerVoice, names a different folder than this constant.
    /// </summary>
    public const string songdata_dance__jdcsummervoice_assets_web = "songdata/dance/_jdcsummervoice/assets/web";
    public const string songdata_dance__americano_main = "songdata/dance/_americano/main";
    public const string songdata_dance__jdccowboysbusy_data_moves = "songdata/dance/_jdccowboysbusy/data/moves";
    public const string songdata_dance__jdcpeiplay_assets_img = "songdata/dance/_jdcpeiplay/assets/img";
    public const string songdata_dance__jdcpeiplay_data_classifiers = "songdata/dance/_jdcpeiplay/data/classifiers";
    public const string songdata_dance__jdccoolestethnic_main = "songdata/dance/_jdccoolestethnic/main";
    public const string songdata_dance__jdcchickchick_assets_app = "songdata/dance/_jdcchickchick/assets/app";
    /// <summary>
    /// Touch entries under songdata/touch run song_0 through song_23, twenty-four in all, twice the
    /// count of numbered touchsonglist entries. Nothing in this class links a touch number to a
    /// list number, so equal suffixes in the two sets are only equal text.
    /// </summary>
    public const string songdata_touch_song_21 = "songdata/touch/song_21";
    public const string songdata_dance__jdclove_data_moves = "songdata/dance/_jdclove/data/moves";
    public const string songdata_dance__jdcsogood_assets_img = "songdata/dance/_jdcsogood/assets/img";
    public const string songdata_danceaudio_jdcbarbarbar = "songdata/danceaudio/jdcbarbarbar";
    public const string songdata_dance__jdcyouthtrainingmanual_assets_img = "songdata/dance/_jdcyouthtrainingmanual/assets/img";
    public const string songdata_dance__letsgroove_data_moves = "songdata/dance/_letsgroove/data/moves";
    public const string songdata_dance__jdcsogood_main = "songdata/dance/_jdcsogood/main";
    public const string songdata_dance__americano_assets_web = "songdata/dance/_americano/assets/web";
    public const string songdata_dance__blame_assets_web = "songdata/dance/_blame/assets/web";
    public const string songdata_dance__thatpower_main = "songdata/dance/_thatpower/main";
    /// <summary>
    /// _animals, _blame and _rocknroll have dance folder constants but no songdata/danceaudio
    /// constant. Deriving an audio path from one of these names, such as
    /// songdata/danceaudio/animals, therefore yields a path that matches no entry here.
    /// </summary>
    public const string songdata_dance__animals_main = "songdata/dance/_animals/main";
    public const string songdata_dance__jdckungfupop_assets_img = "songdata/dance/_jdckungfupop/assets/img";
    public const string songdata_dance__jdcsummervoice_data_classifiers = "songdata/dance/_jdcsummervoice/data/classifiers";
    public const string songdata_dance__thatpower_data_moves = "songdata/dance/_thatpower/data/moves";
    public const string songdata_dance__jdcdizzyeunuchs_data_moves = "songdata/dance/_jdcdizzyeunuchs/data/moves";
    public const string songdata_dance__jdclove_assets_app = "songdata/dance/_jdclove/assets/app";
    public const string songdata_dance__timberdlc_assets_img = "songdata/dance/_timberdlc/assets/img";
    public const string songdata_dance__levanpolkka_data_classifiers = "songdata/dance/_levanpolkka/data/classifiers";
    public const string songdata_danceaudio_levanpolkka = "songdata/danceaudio/levanpolkka";
    public const string songdata_danceaudio_jdclostlovealliance = "songdata/danceaudio/jdclostlovealliance";
    public const string songdata_dance__letsgroove_assets_app = "songdata/dance/_letsgroove/assets/app";
    /// <summary>
    /// The 2nd_screen side has normal, event and a remix folder; its normal folder is this constant
    /// itself, with no old and new below it as on the first screen.
    /// </summary>
    public const string artworks_ui_page_note_2nd_screen_normal = "artworks/ui/page_note/2nd_screen/normal";
    public const string songdata_dance__blame_data_classifiers = "songdata/dance/_blame/data/classifiers";
    public const string songdata_dance__levanpolkka_assets_img = "songdata/dance/_levanpolkka/assets/img";
    public const string songdata_dance__jdcadorationtohappiness_data_moves = "songdata/dance/_jdcadorationtohappiness/data/moves";
    public const string songdata_dance__jdcclown_assets_img = "songdata/dance/_jdcclown/assets/img";
    public const string songdata_touch_song_0 = "songdata/touch/song_0";
    public const string songdata_dance__jdcgrowl_data_moves = "songdata/dance/_jdcgrowl/data/moves";
    public const string songdata_touch_song_2 = "songdata/touch/song_2";
    public const string songdata_touch_song_3 = "songdata/touch/song_3";
    public const string songdata_dance__jdclostlovealliance_assets_web = "songdata/dance/_jdclostlovealliance/assets/web";
    public const string songdata_dance__blame_assets_common_coaches = "songdata/dance/_blame/assets/common/coaches";
    public const string songdata_touch_song_6 = "songdata/touch/song_6";
    public const string songdata_dance__jdccoolestethnic_data_moves = "songdata/dance/_jdccoolestethnic/data/moves";
    public const string songdata_dance__thatpower_assets_app = "songdata/dance/_thatpower/assets/app";
    public const string songdata_touch_song_9 = "songdata/touch/song_9";
    public const string songdata_touchsonglist_song_9 = "songdata/touchsonglist/song_9";
    public const string songdata_dance__jdcdizzyeunuchs_assets_app = "songdata/dance/_jdcdizzyeunuchs/assets/app";
    public const string songdata_dance__jdcbadgirl_data_moves = "songdata/dance/_jdcbadgirl/data/moves";
    public const string songdata_dance__jdcchickchick_assets_img = "songdata/dance/_jdcchickchick/assets/img";
    /// <summary>
    /// The values nest: a song's coaches folder lies inside its assets folder, which lies inside
    /// the song folder. A value that equals another's leading part followed by a slash therefore
    /// names one of that other value's parent folders.
    /// </summary>
    public const string songdata_dance__jdclostlovealliance_assets_common_coaches = "songdata/dance/_jdclostlovealliance/assets/common/coaches";
    public const string songdata_dance__jdcadorationtohappiness_assets_app = "songdata/dance/_jdcadorationtohappiness/assets/app";
    public const string songdata_dance__jdcgrowl_data_classifiers = "songdata/dance/_jdcgrowl/data/classifiers";
    public const string songdata_dance__jdccoolestethnic_assets_app = "songdata/dance/_jdccoolestethnic/assets/app";
    public const string songdata_danceaudio_jdcdizzyeunuchs = "songdata/danceaudio/jdcdizzyeunuchs";
    public const string songdata_dance__jdccowboysbusy_main = "songdata/dance/_jdccowboysbusy/main";
    public const string songdata_dance__jdcpeiplay_assets_common_coaches = "songdata/dance/_jdcpeiplay/assets/common/coaches";
    public const string songdata_dance__jdccoolestethnic_data_classifiers = "songdata/dance/_jdccoolestethnic/data/classifiers";
    public const string songdata_dance__jdcbadgirl_assets_app = "songdata/dance/_jdcbadgirl/assets/app";
    public const string songdata_dance__jdclove_main = "songdata/dance/_jdclove/main";
    public const string songdata_danceaudio_letsgroove = "songdata/danceaudio/letsgroove";
    public const string songdata_dance__jdclostlovealliance_main = "songdata/dance/_jdclostlovealliance/main";
    public const string songdata_dance__jdcpeiplay_assets_web = "songdata/dance/_jdcpeiplay/assets/web";
    public const string songdata_dance__letsgroove_assets_web = "songdata/dance/_letsgroove/assets/web";
    public const string songdata_dance__dancingdivachn_assets_web = "songdata/dance/_dancingdivachn/assets/web";
    public const string songdata_dance__jdcbarbarbar_assets_common_coaches = "songdata/dance/_jdcbarbarbar/assets/common/coaches";
    public const string songdata_dance__jdcbarbarbar_assets_web = "songdata/dance/_jdcbarbarbar/assets/web";
    public const string songdata_dance__jdcsummervoice_assets_img = "songdata/dance/_jdcsummervoice/assets/img";
    /// <summary>
    /// community_remix and event sit beside normal under 1st_screen, one level shallower than
    /// normal/old and normal/new.
    /// </summary>
    public const string artworks_ui_page_note_1st_screen_community_remix = "artworks/ui/page_note/1st_screen/community_remix";
    public const string songdata_dance__jdclove_data_classifiers = "songdata/dance/_jdclove/data/classifiers";
    public const string artworks_ui_page_note_1st_screen_event = "artworks/ui/page_note/1st_screen/event";
    public const string songdata_dance__jdcadorationtohappiness_main = "songdata/dance/_jdcadorationtohappiness/main";
    public const string songdata_dance__jdcbarbarbar_data_classifiers = "songdata/dance/_jdcbarbarbar/data/classifiers";
    public const string songdata_dance__jdcsummervoice_main = "songdata/dance/_jdcsummervoice/main";
    public const string songdata_danceaudio_jdcyouthtrainingmanual = "songdata/danceaudio/jdcyouthtrainingmanual";
    public const string songdata_dance__jdcdizzyeunuchs_data_classifiers = "songdata/dance/_jdcdizzyeunuchs/data/classifiers";
    public const string songdata_danceaudio_dancingdivachn = "songdata/danceaudio/dancingdivachn";
    public const string songdata_dance__dancingdivachn_main = "songdata/dance/_dancingdivachn/main";
    public const string songdata_dance__jdcsummervoice_data_moves = "songdata/dance/_jdcsummervoice/data/moves";
    public const string songdata_dance__jdcgrowl_main = "songdata/dance/_jdcgrowl/main";
    public const string songdata_touch_song_5 = "songdata/touch/song_5";
    public const string songdata_danceaudio_jdcchickchick = "songdata/danceaudio/jdcchickchick";
    public const string songdata_touch_song_8 = "songdata/touch/song_8";
    /// <summary>
    /// common/coaches is the only assets entry with two folders after assets. Code that splits a
    /// value on slashes and reads a fixed position gets common, not coaches, at the place where
    /// other entries have app, img or web.
    /// </summary>
    public const string songdata_dance__jdcsogood_assets_common_coaches = "songdata/dance/_jdcsogood/assets/common/coaches";
    public const string songdata_dance__jdccowboysbusy_assets_web = "songdata/dance/_jdccowboysbusy/assets/web";
    public const string songdata_dance__jdcdizzyeunuchs_main = "songdata/dance/_jdcdizzyeunuchs/main";
    public const string songdata_dance__letsgroove_assets_common_coaches = "songdata/dance/_letsgroove/assets/common/coaches";
    public const string songdata_dance__jdcclown_data_classifiers = "songdata/dance/_jdcclown/data/classifiers";
    public const string songdata_dance__jdcyouthtrainingmanual_data_moves = "songdata/dance/_jdcyouthtrainingmanual/data/moves";
    public const string songdata_dance__jdcbarbarbar_assets_img = "songdata/dance/_jdcbarbarbar/assets/img";
    /// <summary>
    /// List numbering starts at zero, not one, so song_0 is the first list entry and the twelfth is
    /// song_11.
    /// </summary>
    public const string songdata_touchsonglist_song_0 = "songdata/touchsonglist/song_0";
    public const string songdata_touchsonglist_song_1 = "songdata/touchsonglist/song_1";
    public const string songdata_dance__animals_data_moves = "songdata/dance/_animals/data/moves";
    public const string songdata_touchsonglist_song_3 = "songdata/touchsonglist/song_3";
    public const string songdata_danceaudio_jdccowboysbusy = "songdata/danceaudio/jdccowboysbusy";
    public const string songdata_touchsonglist_song_5 = "songdata/touchsonglist/song_5";
    public const string songdata_touchsonglist_song_6 = "songdata/touchsonglist/song_6";
    public const string songdata_dance__jdckungfupop_data_moves = "songdata/dance/_jdckungfupop/data/moves";
    public const string songdata_danceaudio_timberdlc = "songdata/danceaudio/timberdlc";
    public const string songdata_dance__dancingdivachn_data_classifiers = "songdata/dance/_dancingdivachn/data/classifiers";
    public const string songdata_dance__jdccoolestethnic_assets_common_coaches = "songdata/dance/_jdccoolestethnic/assets/common/coaches";
    public const string songdata_dance__jdclove_assets_web = "songdata/dance/_jdclove/assets/web";
    public const string songdata_dance__timberdlc_assets_common_coaches = "songdata/dance/_timberdlc/assets/common/coaches";
    public const string songdata_dance__jdcbadgirl_assets_common_coaches = "songdata/dance/_jdcbadgirl/assets/common/coaches";
    public const string songdata_dance__jdcsogood_assets_app = "songdata/dance/_jdcsogood/assets/app";
    public const string songdata_dance__timberdlc_data_moves = "songdata/dance/_timberdlc/data/moves";
    public const string songdata_dance__jdcyouthtrainingmanual_assets_app = "songdata/dance/_jdcyouthtrainingmanual/assets/app";
    public const string songdata_dance__jdclostlovealliance_assets_img = "songdata/dance/_jdclostlovealliance/assets/img";
    public const string songdata_dance__jdcbarbarbar_main = "songdata/dance/_jdcbarbarbar/main";
    public const string songdata_dance__animals_assets_app = "songdata/dance/_animals/assets/app";
    public const string songdata_dance__levanpolkka_data_moves = "songdata/dance/_levanpolkka/data/moves";
    public const string songdata_dance__americano_assets_img = "songdata/dance/_americano/assets/img";
    public const string songdata_dance__jdckungfupop_assets_app = "songdata/dance/_jdckungfupop/assets/app";
    public const string songdata_dance__jdcclown_data_moves = "songdata/dance/_jdcclown/data/moves";
    /// <summary>
    /// _jdclostlovealliance has data/moves but no data/classifiers constant. The set of entries is
    /// therefore not the same for every song, and per-song lookups should not assume each kind is
    /// present.
    /// </summary>
    public const string songdata_dance__jdclostlovealliance_data_moves = "songdata/dance/_jdclostlovealliance/data/moves";
    /// <summary>
    /// event exists under both screens with the same last folder name, so only the 1st_screen or
    /// 2nd_screen part of the path tells these two constants apart.
    /// </summary>
    public const string artworks_ui_page_note_2nd_screen_event = "artworks/ui/page_note/2nd_screen/event";
    public const string songdata_dance__thatpower_assets_web = "songdata/dance/_thatpower/assets/web";
    public const string songdata_dance__jdcdizzyeunuchs_assets_web = "songdata/dance/_jdcdizzyeunuchs/assets/web";
    public const string songdata_dance__jdckungfupop_data_classifiers = "songdata/dance/_jdckungfupop/data/classifiers";
    public const string songdata_dance__jdcchickchick_data_moves = "songdata/dance/_jdcchickchick/data/moves";
    public const string songdata_dance__jdcadorationtohappiness_assets_web = "songdata/dance/_jdcadorationtohappiness/assets/web";
    public const string songdata_dance__levanpolkka_assets_app = "songdata/dance/_levanpolkka/assets/app";
    public const string songdata_dance__jdcgrowl_assets_web = "songdata/dance/_jdcgrowl/assets/web";
    public const string songdata_dance__jdcclown_assets_app = "songdata/dance/_jdcclown/assets/app";
    public const string songdata_dance__jdcdizzyeunuchs_assets_common_coaches = "songdata/dance/_jdcdizzyeunuchs/assets/common/coaches";
    public const string songdata_dance__jdclove_assets_common_coaches = "songdata/dance/_jdclove/assets/common/coaches";
    public const string songdata_dance__jdccoolestethnic_assets_web = "songdata/dance/_jdccoolestethnic/assets/web";
    public const string songdata_dance__jdcclown_assets_web = "songdata/dance/_jdcclown/assets/web";
    public const string songdata_dance__jdcadorationtohappiness_assets_common_coaches = "songdata/dance/_jdcadorationtohappiness/assets/common/coaches";
    public const string songdata_dance__jdcclown_main = "songdata/dance/_jdcclown/main";
    public const string songdata_dance__jdcchickchick_data_classifiers = "songdata/dance/_jdcchickchick/data/classifiers";
    public const string songdata_dance__dancingdivachn_assets_img = "songdata/dance/_dancingdivachn/assets/img";
    public const string songdata_dance__jdcsogood_data_classifiers = "songdata/dance/_jdcsogood/data/classifiers";
    public const string songdata_danceaudio_jdclove = "songdata/danceaudio/jdclove";
    /// <summary>
    /// song_10 and song_11 are the only two-digit list numbers here. Code that assumes a one-digit
    /// suffix, for example by taking the last character, reads song_10 as 0 and song_11 as 1.
    /// </summary>
    public const string songdata_touchsonglist_song_10 = "songdata/touchsonglist/song_10";
    public const string songdata_touchsonglist_song_11 = "songdata/touchsonglist/song_11";
    /// <summary>
    /// These are const fields, so their text is copied into each compiled caller. After a value
    /// changes, every assembly that reads it must be rebuilt, or it keeps using the old path.
    /// </summary>
    public const string songdata_danceaudio_thatpower = "songdata/danceaudio/thatpower";
    public const string songdata_dance__thatpower_data_classifiers = "songdata/dance/_thatpower/data/classifiers";
    public const string songdata_dance__jdckungfupop_assets_common_coaches = "songdata/dance/_jdckungfupop/assets/common/coaches";
    public const string songdata_dance__jdcyouthtrainingmanual_assets_common_coaches = "songdata/dance/_jdcyouthtrainingmanual/assets/common/coaches";
    public const string songdata_dance__jdcsogood_data_moves = "songdata/dance/_jdcsogood/data/moves";
    public const string songdata_dance__jdcadorationtohappiness_data_classifiers = "songdata/dance/_jdcadorationtohappiness/data/classifiers";
    public const string songdata_dance__jdcbadgirl_assets_web = "songdata/dance/_jdcbadgirl/assets/web";
    public const string songdata_dance__jdckungfupop_main = "songdata/dance/_jdckungfupop/main";
    public const string songdata_danceaudio_americano = "songdata/danceaudio/americano";
    public const string songdata_dance__jdccowboysbusy_assets_common_coaches = "songdata/dance/_jdccowboysbusy/assets/common/coaches";
    public const string songdata_dance__jdcsummervoice_assets_app = "songdata/dance/_jdcsummervoice/assets/app";
    public const string songdata_dance__letsgroove_main = "songdata/dance/_letsgroove/main";
    public const string songdata_dance__jdcchickchick_main = "songdata/dance/_jdcchickchick/main";
    public const string songdata_danceaudio_jdcadorationtohappiness = "songdata/danceaudio/jdcadorationtohappiness";
    public const string songdata_dance__blame_main = "songdata/dance/_blame/main";
    public const string songdata_dance__americano_assets_common_coaches = "songdata/dance/_americano/assets/common/coaches";
    public const string songdata_touchsonglist_song_4 = "songdata/touchsonglist/song_4";
    public const string songdata_touchsonglist_song_7 = "songdata/touchsonglist/song_7";
    public const string songdata_danceaudio_jdcclown = "songdata/danceaudio/jdcclown";
    public const string songdata_dance__animals_assets_common_coaches = "songdata/dance/_animals/assets/common/coaches";
    public const string songdata_dance__jdcbadgirl_main = "songdata/dance/_jdcbadgirl/main";
    public const string songdata_dance__jdcsummervoice_assets_common_coaches = "songdata/dance/_jdcsummervoice/assets/common/coaches";
    public const string songdata_dance__jdccowboysbusy_assets_img = "songdata/dance/_jdccowboysbusy/assets/img";
    public const string songdata_danceaudio_jdcgrowl = "songdata/danceaudio/jdcgrowl";
    /// <summary>
    /// Numbers carry no zero padding, so comparing values as text puts songdata/touch/song_10
    /// before songdata/touch/song_2, because the character 1 sorts before 2. Parse the suffix as an
    /// integer when numeric order matters.
    /// </summary>
    public const string songdata_touch_song_10 = "songdata/touch/song_10";
    public const string songdata_touch_song_11 = "songdata/touch/song_11";
    public const string songdata_dance__jdcyouthtrainingmanual_main = "songdata/dance/_jdcyouthtrainingmanual/main";
    public const string songdata_touch_song_13 = "songdata/touch/song_13";
    public const string songdata_touch_song_14 = "songdata/touch/song_14";
    public const string songdata_touch_song_15 = "songdata/touch/song_15";
    public const string songdata_touch_song_16 = "songdata/touch/song_16";
    public const string songdata_danceaudio_jdckungfupop = "songdata/danceaudio/jdckungfupop";
    public const string songdata_touch_song_18 = "songdata/touch/song_18";
    public const string songdata_dance__levanpolkka_assets_common_coaches = "songdata/dance/_levanpolkka/assets/common/coaches";
    public const string songdata_dance__blame_data_moves = "songdata/dance/_blame/data/moves";
    /// <summary>
    /// _rocknroll is present only through this assets/app constant; it has no main, img, web,
    /// coaches, data or audio entry here.
    /// </summary>
    public const string songdata_dance__rocknroll_assets_app = "songdata/dance/_rocknroll/assets/app";
    /// <summary>
    /// config is the only touchsonglist entry that is not a numbered song_N. A loop over song_
    /// indexes 0 to 11 never produces it, so it has to be referenced on its own.
    /// </summary>
    public const string songdata_touchsonglist_config = "songdata/touchsonglist/config";
    public const string songdata_dance__timberdlc_assets_app = "songdata/dance/_timberdlc/assets/app";
    public const string songdata_danceaudio_jdccoolestethnic = "songdata/danceaudio/jdccoolestethnic";
    public const string songdata_dance__jdclove_assets_img = "songdata/dance/_jdclove/assets/img";
    public const string songdata_dance__dancingdivachn_assets_common_coaches = "songdata/dance/_dancingdivachn/assets/common/coaches";
    public const string songdata_touch_song_20 = "songdata/touch/song_20";
    public const string songdata_dance__jdccowboysbusy_assets_app = "songdata/dance/_jdccowboysbusy/assets/app";
    public const string songdata_dance__letsgroove_assets_img = "songdata/dance/_letsgroove/assets/img";
    public const string songdata_touch_song_23 = "songdata/touch/song_23";
    public const string songdata_danceaudio_jdcsummervoice = "songdata/danceaudio/jdcsummervoice";
    public const string songdata_touch_song_1 = "songdata/touch/song_1";
    public const string songdata_dance__blame_assets_app = "songdata/dance/_blame/assets/app";
    public const string songdata_touch_song_4 = "songdata/touch/song_4";
    public const string songdata_dance__jdcsogood_assets_web = "songdata/dance/_jdcsogood/assets/web";
    public const string songdata_touch_song_7 = "songdata/touch/song_7";
    public const string songdata_dance__jdcbadgirl_data_classifiers = "songdata/dance/_jdcbadgirl/data/classifiers";
    public const string songdata_dance__jdcyouthtrainingmanual_assets_web = "songdata/dance/_jdcyouthtrainingmanual/assets/web";
    public const string songdata_dance__jdcgrowl_assets_common_coaches = "songdata/dance/_jdcgrowl/assets/common/coaches";
    public const string songdata_dance__thatpower_assets_img = "songdata/dance/_thatpower/assets/img";
    public const string songdata_dance__blame_assets_img = "songdata/dance/_blame/assets/img";
    public const string songdata_dance__timberdlc_data_classifiers = "songdata/dance/_timberdlc/data/classifiers";
    public const string songdata_dance__jdcdizzyeunuchs_assets_img = "songdata/dance/_jdcdizzyeunuchs/assets/img";
    public const string songdata_dance__jdckungfupop_assets_web = "songdata/dance/_jdckungfupop/assets/web";
    public const string songdata_dance__jdcyouthtrainingmanual_data_classifiers = "songdata/dance/_jdcyouthtrainingmanual/data/classifiers";
    public const string songdata_dance__levanpolkka_main = "songdata/dance/_levanpolkka/main";
    public const string songdata_dance__americano_data_moves = "songdata/dance/_americano/data/moves";
    public const string songdata_touch_song_17 = "songdata/touch/song_17";
    public const string songdata_touch_song_19 = "songdata/touch/song_19";
    public const string songdata_dance__jdcadorationtohappiness_assets_img = "songdata/dance/_jdcadorationtohappiness/assets/img";
    public const string artworks_ui_page_note_2nd_screen_communtiy_remix = "artworks/ui/page_note/2nd_screen/communtiy_remix";
    public const string songdata_dance__timberdlc_assets_web = "songdata/dance/_timberdlc/assets/web";
    public const string songdata_dance__jdcgrowl_assets_img = "songdata/dance/_jdcgrowl/assets/img";
    public const string songdata_dance__jdccoolestethnic_assets_img = "songdata/dance/_jdccoolestethnic/assets/img";
    public const string songdata_dance__jdclostlovealliance_assets_app = "songdata/dance/_jdclostlovealliance/assets/app";
    public const string songdata_dance__levanpolkka_assets_web = "songdata/dance/_levanpolkka/assets/web";
    /// <summary>
    /// A double underscore in an identifier here always points under songdata/dance, since only
    /// dance folders begin with an underscore; danceaudio, touch and artworks identifiers never
    /// contain one.
    /// </summary>
    public const string songdata_danceaudio_jdcbadgirl = "songdata/danceaudio/jdcbadgirl";
    public const string songdata_dance__americano_assets_app = "songdata/dance/_americano/assets/app";
    public const string songdata_touch_song_22 = "songdata/touch/song_22";
    public const string songdata_dance__jdcchickchick_assets_common_coaches = "songdata/dance/_jdcchickchick/assets/common/coaches";
    public const string songdata_dance__jdcbadgirl_assets_img = "songdata/dance/_jdcbadgirl/assets/img";
    /// <summary>
    /// normal/new and normal/old share the prefix artworks/ui/page_note/1st_screen/normal and
    /// differ only in the last folder, so switching between them changes that folder alone.
    /// </summary>
    public const string artworks_ui_page_note_1st_screen_normal_new = "artworks/ui/page_note/1st_screen/normal/new";
    public const string songdata_dance__jdcclown_assets_common_coaches = "songdata/dance/_jdcclown/assets/common/coaches";
    public const string songdata_dance__jdcpeiplay_data_moves = "songdata/dance/_jdcpeiplay/data/moves";
    public const string songdata_dance__letsgroove_data_classifiers = "songdata/dance/_letsgroove/data/classifiers";
    /// <summary>
    /// _jdccoolestethnic is the only song whose bare folder is also a constant. Its other entries
    /// equal this value plus a subpath, so this value + "/main" gives the text of
    /// songdata_dance__jdccoolestethnic_main.
    /// </summary>
    public const string songdata_dance__jdccoolestethnic = "songdata/dance/_jdccoolestethnic";
    public const string songdata_dance__jdcchickchick_assets_web = "songdata/dance/_jdcchickchick/assets/web";
    public const string songdata_dance__americano_data_classifiers = "songdata/dance/_americano/data/classifiers";
    public const string songdata_dance__dancingdivachn_data_moves = "songdata/dance/_dancingdivachn/data/moves";
    /// <summary>
    /// song_12 comes last, after song_23 and far from song_11 and song_13, so a gap in the visible
    /// sequence is not a missing number. Search by identifier before adding an entry, because a
    /// duplicate constant name is rejected by the compiler.
    /// </summary>
    public const string songdata_touch_song_12 = "songdata/touch/song_12";
}
