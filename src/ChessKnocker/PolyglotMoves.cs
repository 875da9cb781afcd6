/*
 * Decodes raw opening-book entries into moves with weights and picks one at random in proportion
 * to weight. PolyglotMoves wraps each byte entry in a PolyglotMove and adds its weight to
 * WeightSum, which each move reads back through its parent to show its share.
 */
using System;

using ChessBasis;
using WelmeTor;

namespace ChessKnocker
{
    class PolyglotMove
    {
        static readonly string[] files = new[] { "a", "b", "c", "d", "e", "f", "g", "h" };

        readonly PolyglotMoves Parent;

        static readonly int Oktal077 = Convert.ToInt32("77", 8);

        public readonly Move Move;
        public readonly UInt16 Weight;

        public PolyglotMove(byte[] polyglotData, PolyglotMoves parent)
        {
            Parent = parent;
            // The caller's array is reversed in place; after that the move word sits at offset 2
            // and the weight at offset 0.
            Array.Reverse(polyglotData);
            var move0x88 = BitConverter.ToUInt16(polyglotData, 2);
            Move = ToMove(move0x88);
            Weight = BitConverter.ToUInt16(polyglotData, 0);
        }

        /// <summary>
        /// Example: weight 30 of sum 120 shows "25%"; a zero sum shows "100%".
        /// </summary>
        public string WeightPercent => Parent.WeightSum != 0 ? $"{100d * Weight / Parent.WeightSum:00}%" : "100%";

        public override string ToString() => Move.ToString() + " " + WeightPercent;

        /// <summary>
        /// Eine Polyglot-Engl.-Zahl zwischen 0 und 63 wird in einen SAN-Eintrag übersetzt.
        /// </summary>
        private static string SquareToSan(int square)
        {
            // Example: square 12 gives file 4, "e", and rank 1 + 1, so "e2".
            var file = square & 7;
            var rank = ((square >> 3) & 7) + 1;
            return files[file] + rank;
        }

        private static Move ToMove(UInt16 move0x88)
        {
            // The low six bits hold the target square and the next six the origin square; higher
            // bits are not read.
            var from = (move0x88 >> 6) & Oktal077;
            var to = move0x88 & Oktal077;
            var fromSan = SquareToSan(from);
            var toSan = SquareToSan(to);

            return new Move(Feld.Create(fromSan), Feld.Create(toSan), Player.White);
        }
    }

    class PolyglotMoves
    {
        static readonly Random rand = new Random();

        public readonly Liro<PolyglotMove> Moves;

        public int WeightSum { get; private set; }

        public PolyglotMoves(Li<byte[]> liData)
        {
            Li<PolyglotMove> li = new Li<PolyglotMove>();
            // A null list yields no moves and a WeightSum of 0.
            if (liData != null)
            {
                foreach (var pl in liData)
                {
                    var move = new PolyglotMove(pl, this);
                    li.Add(move);
                    WeightSum += move.Weight;
                }
            }
            Moves = li.ToLiro();
        }
        public PolyglotMove GetPolyglotMoveProportional()
        {
            PolyglotMove move = null;
            if (Moves.Count == 1)
                move = Moves[0];
            else if (Moves.Count > 1)
            {
                // Example with weights 10 and 30: draws 0 to 9 pick the first move and 10 to 39
                // the second; with several moves all of weight 0, no move is chosen and null is
                // returned.
                int rWeight = rand.Next(WeightSum);
                int sum = 0;
                foreach (var m in Moves)
                {
                    sum += m.Weight;
                    if (rWeight < sum)
                    {
                        move = m;
                        break;
                    }
                }
            }

            return move;
        }
    }
}
