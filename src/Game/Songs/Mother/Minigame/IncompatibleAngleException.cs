/*
 * Exception type with no members beyond those of Exception.
 */
using System;

namespace Game.Songs.Mother.Minigame
{
    public class IncompatibleAngleException : Exception
    {
    }
}
