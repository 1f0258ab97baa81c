/*
 * Dialog paths, each under the "dialog/" prefix, for the pea prototype and the tutorials.
 */
using UnityEngine;

public class DialogNames
{
    public const string PrototypePeaIntro = "dialog/dialog_proto_pea";
    public const string PrototypePeaPostgame = "dialog/dialog_proto_pea_post_game";
    public const string KaraokeTutorial = "dialog/dialog_karaoke_tutorial";
    public const string DottyTutorial = "dialog/dialog_dotty_tutorial";
    public const string KaraokeTryAgain = "dialog/dialog_tutorial_try_again";
}
