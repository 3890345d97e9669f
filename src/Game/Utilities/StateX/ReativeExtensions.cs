using UniRx;

namespace Game.Utilities.StateX
{
    /// <summary>
    /// Short helper: turns a value into a ReactiveProperty, for example 5.Obs() gives a property
    /// holding 5.
    /// </summary>
    public static class ReativeExtensions
    {
        /// <summary>
        ///     Creates a <see cref="ReactiveProperty{T}"/> from a value
        /// </summary>
        /// <param name="value">A value you would want to have reactivity on</param>
        /// <typeparam name="T">An item type of a value</typeparam>
        /// <returns>A new <see cref="ReactiveProperty{T}"/> object with a value passed to the constructor</returns>
        public static ReactiveProperty<T> Obs<T>(this T value)
        {
            return new ReactiveProperty<T>(value);
        }
    }
}
