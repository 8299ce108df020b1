/*
 * Adapts the typewriter for MRFsay's dialog box: new pages also activate the box. When writing
 * ends, it reads MRFsay's state to decide whether to open the watch-ad choice, hide the character,
 * and clear the text on finishing.
 */
using UnityEngine;

public class MuRongFuDialogWriter : TypewriterEffect
{
    public GameObject choiceAdPanel;
    public MRFsay mrfsay;

    protected override void Start()
    {
        base.Start();
        clearWhenFinish = false;
        pageIndexBegin = 0;
    }

    public override void GetPages(string[] p)
    {
        base.GetPages(p);
        transform.parent.gameObject.SetActive(true);
    }

    protected override void End()
    {
        switch (mrfsay.stateNow)
        {
            case MRFsay.State.watchAdsOrNot:
                choiceAdPanel.SetActive(true);
                break;
            case MRFsay.State.finishJob:
                clearWhenFinish = true;
                break;
            case MRFsay.State.bye:
                mrfsay.gameObject.SetActive(false);
                clearWhenFinish = true;
                break;
            case MRFsay.State.playerWatching:
                clearWhenFinish = true;
                break;
            case MRFsay.State.playerWaitAds:
                clearWhenFinish = true;
                break;
            case MRFsay.State.afterReloadAds:
                clearWhenFinish = true;
                break;
            default:
                clearWhenFinish = false;
                break;
        }
        // clearWhenFinish is set above so the base end step runs with the value chosen for this
        // state.
        base.End();
    }
}
