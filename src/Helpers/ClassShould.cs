using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Helpers;

/// <summary>
/// Assertions: each throws the given exception, or one that names the condition, when its
/// condition does not hold.
/// </summary>
public static class ClassShould
{
    public static void True(bool condition, Exception? exception, [CallerArgumentExpression(nameof(condition))] string? conditionText = null)
    {
        if (!condition)
        {
            throw exception ?? new Exception($"The condition '{conditionText}' should be true.");
        }
    }

    public static void False(bool condition, Exception? exception, [CallerArgumentExpression(nameof(condition))] string? conditionText = null)
    {
        if (condition)
        {
            throw exception ?? new Exception($"The condition '{conditionText}' should be false.");
        }
    }

    public static void True(in Expression<Func<bool>> expression)
        => True(expression.Compile()(), null, expression.Body.ToString());
}
