/*
 * Wires the notice dialog's inherited close button to hide "UI_DIALOG_NOTICE" through
 * UIDialogBase.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace dialog
{
    public class Notice : UIDialogBase
    {

        void Start()
        {
            Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_NOTICE");
        }


        void Update()
        {

        }

    }
}
