/// <summary>
/// Easing curves that map t from 0 to 1 onto 0 to 1, plus SetEaseMode, which returns one by enum;
/// any other value, AnimationCurve included, falls back to EaseOutQuintic.
/// </summary>
public static class EaseFunctions
{
    public delegate float EvaluateMode(float t);

    public enum EaseMode
    {
        EaseInOutQuadratic,
        EaseOutCubic,
        EaseOutQuintic,
        EaseInOutQuintic,
        AnimationCurve
    }

    public static EvaluateMode SetEaseMode(EaseMode mode)
    {
        switch (mode)
        {
            case EaseMode.EaseInOutQuadratic: return EaseInOutQuadratic;
            case EaseMode.EaseOutCubic: return EaseOutCubic;
            case EaseMode.EaseInOutQuintic: return EaseInOutQuintic;
            default: return EaseOutQuintic;
        }
    }

    public static float EaseInOutQuadratic(float t)
    {
        // Both branches meet at t = 0.5 with 0.5; t = 0.25 gives 0.125.
        return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
    }

    public static float EaseOutCubic(float t)
    {
        float u = 1 - t;
        return 1 - u * u * u;
    }

    public static float EaseOutQuintic(float t)
    {
        float u = 1 - t;
        return 1 - u * u * u * u * u;
    }

    public static float EaseInOutQuintic(float t)
    {
        if (t < 0.5f)
        {
            // The factor 16 makes the halves meet: 16 × 0.5⁵ = 0.5.
            return 16 * t * t * t * t * t;
        }
        float u = 1 - t;
        return 1 - 16 * u * u * u * u * u;
    }
}
