namespace WelmeTor
{
    /// <summary>
    /// A 2-D vector of ints that changes in place.
    /// </summary>
    public class VAPointI
    {
        public VAPointI(int x, int y)
        {
            X = x;
            Y = y;
        }

        public VAPointI(VAPointI other) : this(other.X, other.Y)
        {
        }

        public int X { get; private set; }
        public int Y { get; private set; }

        public void MultiplyBy(double factor)
        {
            X = (int)Math.Round(X * factor);
            Y = (int)Math.Round(Y * factor);
        }

        /// <summary>
        /// Turns the vector counter-clockwise by degrees and returns it.
        /// </summary>
        public VAPointI Turn(int degrees)
        {
            double r = degrees * Math.PI / 180, c = Math.Round(Math.Cos(r), 12), s = Math.Round(Math.Sin(r), 12);
            (X, Y) = ((int)Math.Round(X * c - Y * s), (int)Math.Round(X * s + Y * c));
            return this;
        }

        public override string ToString() => $"({X},{Y})";
    }

    /// <summary>
    /// A 2-D vector of doubles that changes in place.
    /// </summary>
    public class VAPointD
    {
        public VAPointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }

        public void Add(VAPointD other)
        {
            X += other.X;
            Y += other.Y;
        }

        public void MultiplyBy(double factor)
        {
            X *= factor;
            Y *= factor;
        }

        public override string ToString() => $"({X},{Y})";
    }
}
