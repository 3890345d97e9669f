/*
 * Plays button select sounds at pitches that cycle through a four-note melody. Each read of
 * CurrentPitch advances the shared note counter, unless sound is muted.
 */
using UnityEngine;
using Game.UI.Utils;

public class UIButtonSoundWithMelody : UISelectableSound
{
    private static readonly float[] Melody = new float[] { -16.0f, -9.0f, -4.0f, -9.0f };
    private const float MUSICAL_NOTE_RATIO = 1.0594631f; // = 2^(1/12), idx -> (2^(1/12))^idx 

    private static int noteCount = -1;

    new public static float CurrentPitch
    {   
        get
        {
            if (!NoSound)
            {
                ++noteCount;
                if (noteCount >= Melody.Length)
                    noteCount = 0;

                // For example, note -9 gives 1.0594631^-9, about 0.595, which is nine semitones
                // down.
                return Mathf.Pow(MUSICAL_NOTE_RATIO, Melody[noteCount]);
            }   
            else
                return 1;
        }
    }

    public override void PlaySelect()
    {
        SelectClipPitch = CurrentPitch;
        base.PlaySelect();
    }
}
