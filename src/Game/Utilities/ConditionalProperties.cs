/*
 * Enumerates the comparison operators and value kinds for conditions, and declares the
 * Game.Utilities.Conditional namespace that this file's using directive imports.
 */
using Game.Utilities.Conditional;
using System;

namespace Game.Utilities
{
    public enum ConditionalOperators
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        GreaterOrEqual,
        LessOrEqual,
        Contains,
        StartsWith,
        EndsWith,
        IsContained,
    }

    public enum ConditionalTypes
    {
        String,
        Integer,
        Float,
        Boolean,
    }
}

namespace Game.Utilities.Conditional
{
}  // namespace Game.Utilities.Conditional
