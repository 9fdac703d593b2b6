using System;

///<summary>
/// GSInvasionEvent database definition: the wave banner of an event battle.
///</summary>
[Serializable]
public class GSInvasionEvent : GSStaticData<GSInvasionEvent>
{
    public string waveStartTitle;
    public string waveStartImage;
}
