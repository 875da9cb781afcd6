/*
 * Identity adapter: every piece letter maps to itself and the empty square maps to a space on both
 * square colors, so board text passes through unchanged and the base reverse lookup returns the
 * same letter. The borders are public constant strings, eight characters on each side and ten on
 * the top and bottom.
 */
using System.Collections.Generic;

namespace AlveBex
{
    internal class ChessNullFontAdapter : ChessFontAdapter
    {
        /// <summary>
        /// Each character is registered in the base reverse lookup as the left-border marker, so a
        /// character equal to a piece letter would be overwritten with that marker.
        /// </summary>
        public const string leftBorder  = "¬“£$%^&*";
        public const string topBorder   = "[zzzzzzzz]";
        /// <summary>
        /// Eight backslashes after unescaping, one per rank, and all of them map to the
        /// right-border marker.
        /// </summary>
        public const string rightBorder = "\\\\\\\\\\\\\\\\";
        public const string bottomBorder = "{ABCDEFGH}";

        private Dictionary<char, char> onWhite = new Dictionary<char, char>();
        private Dictionary<char, char> onBlack = new Dictionary<char, char>();

        public ChessNullFontAdapter()
        {
            InitTables();
        }

        public override string FontName
        {
            get{ return "Null";}

        }
        /// <summary>
        /// Both tables hold the same glyphs, so color changes only which table is read. An unknown
        /// piece character still throws KeyNotFoundException.
        /// </summary>
        public override char GetFontCharForPiece(char piece, SquareColor color)
        {
            char result;

            if (color == SquareColor.Black) result = onBlack[piece];
            else result = onWhite[piece];

            return result;
        }

        public override string TopBorder { get { return topBorder; } }

        public override string BottomBorder { get { return bottomBorder; } }

        public override string RightBorder { get { return rightBorder; } }

        public override string LeftBorder { get { return leftBorder; } }

        private void InitTables()
        {
            InitWhitePieces();
            InitBlackPieces();
            onBlack[' '] = ' ';
            onWhite[' '] = ' ';
        }
        void InitWhitePieces()
        {
            onWhite['K'] = 'K';
            onBlack['K'] = 'K';

            onWhite['Q'] = 'Q';
            onBlack['Q'] = 'Q';

            onWhite['R'] = 'R';
            onBlack['R'] = 'R';

            onWhite['B'] = 'B';
            onBlack['B'] = 'B';

            onWhite['N'] = 'N';
            onBlack['N'] = 'N';

            onWhite['P'] = 'P';
            onBlack['P'] = 'P';

        }

        void InitBlackPieces()
        {
            onWhite['k'] = 'k';
            onBlack['k'] = 'k';

            onWhite['q'] = 'q';
            onBlack['q'] = 'q';

            onWhite['r'] = 'r';
            onBlack['r'] = 'r';

            onWhite['b'] = 'b';
            onBlack['b'] = 'b';

            onWhite['n'] = 'n';
            onBlack['n'] = 'n';

            onWhite['p'] = 'p';
            onBlack['p'] = 'p';

        }
    }
}
