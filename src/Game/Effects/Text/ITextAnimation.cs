/*
 * Text animation contract: Run returns an IEnumerator usable as a coroutine, and Reset is paired
 * with it.
 */
using System.Collections;

namespace Game.Effects.Text
{
    public interface ITextAnimation
    {
        IEnumerator Run();
        void Reset();
    }
}
