/*
 * Every button press plays the ButtonOn sound first, and then the string passed at registration
 * picks the branch.
 */
using libs.util;
using DG.Tweening;
using libs.core;
using entity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings dialog; the sound button turns the game's sounds off and on, logout logs out, and the
/// music and bind handlers are empty.
/// </summary>
public class Setting : UIDialogBase
{
    public Button __btn_music;
    public Button __btn_sound;
    public Button __btn_logout;
    public Button __btn_bind;
    private static Const.HttpDelegate dt;
    void Awake()
    {
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_SETTING");
        Util.o(__btn_music).press(evt_handle, "music");
        Util.o(__btn_sound).press(evt_handle, "sound");
        Util.o(__btn_logout).press(evt_handle, "logout");
        Util.o(__btn_bind).press(evt_handle, "bind");
    }
    private void evt_handle(GameObject go, string args)
    {
        Sound.Play("ButtonOn");
        if (args.Equals("music"))
        {

        }
        else if (args.Equals("sound"))
        {
            // The flag is flipped, so each press toggles sound, and the change goes straight into
            // the shared Sound state.
            Sound.isPause = !Sound.isPause;
        }
        else if (args.Equals("logout"))
        {
            UIDialog.instance.hide("UI_DIALOG_SETTING");
            // Time is saved before the logout request. The Login scene loads only after the server
            // answers op 1003.
            Recv.time_save();
            Recv.send(1003, "{}", delegate(string[] res)
            {
                Util.Go("Login");
            });
        }
        else if (args.Equals("bind"))
        {

        }
    }
}
