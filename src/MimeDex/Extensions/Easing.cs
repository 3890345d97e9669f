namespace MimeDex.Extensions
{
    /// <summary>An easing curve: the value at time t of a change from b by c over duration d.</summary>
    public delegate double EaseDelegate(double t, double b, double c, double d);

    /// <summary>Constant-speed easing.</summary>
    public static class Linear
    {
        public static double EaseNone(double t, double b, double c, double d) => c * t / d + b;
    }

    /// <summary>Easing that overshoots: backs up before starting, or past the end before settling.</summary>
    public static class Back
    {
        const double Overshoot = 1.70158;

        public static double EaseIn(double t, double b, double c, double d)
        {
            t /= d;
            return c * t * t * ((Overshoot + 1) * t - Overshoot) + b;
        }

        public static double EaseOut(double t, double b, double c, double d)
        {
            t = t / d - 1;
            return c * (t * t * ((Overshoot + 1) * t + Overshoot) + 1) + b;
        }
    }
}
