namespace Seldanor.View.Domain.Utilities
{
    /// <summary>Two values shown together, for example a file's name and its path.</summary>
    public class Pair<TFirst, TSecond>
    {
        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; }
        public TSecond Second { get; }
    }
}
