/*
 * Letter typewriter: NewLettre.NewLetter shows its parent through WakeUp, and End marks the letter
 * read and starts the next DemandLetter check.
 */
using UnityEngine;

public class LettreWriter : TypewriterEffect
{
    //保证唤醒在信件读取类Awake和其他脚本Start之后
    protected override void Start()
    {
        base.Start();
        NewLettre.NewLetter += WakeUp;
    }

    private void OnDestroy()
    {
        NewLettre.NewLetter -= WakeUp;
    }

    protected override void End()
    {
        base.End();
        NewLettre.lettreState = NewLettre.State.haveRead;
        DemandLetter.instance.CheckNewLetter();
    }
}
