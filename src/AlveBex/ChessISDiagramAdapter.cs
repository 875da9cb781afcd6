/*
 * Maps piece letters and the empty square to glyphs of the font named "ISDiagram", with one glyph
 * per square color, and supplies border strings built from repeated characters. The tables are
 * filled in the constructor, and the base class inverts them on demand to read glyphs back into
 * piece letters or border markers.
 */
using System.Collections.Generic;

namespace AlveBex
{
    class ChessISDiagramAdapter : ChessFontAdapter
    {
        /// <summary>
        /// Set once by the static constructor, while the top and right borders are constants.
        /// </summary>
        static string leftBorder;
        const string topBorder = "MKKKKKKKKN";
        /// <summary>
        /// Eight characters, one per rank, so the base GetRightBorder can index it for rows 0 to 7.
        /// The left border is built the same way.
        /// </summary>
        const string rightBorder = "JJJJJJJJ";
        static string bottomBorder;

        private Dictionary<char, char> onWhite = new Dictionary<char, char>();
        private Dictionary<char, char> onBlack = new Dictionary<char, char>();

        static ChessISDiagramAdapter()
        {
            leftBorder = "IIIIIIII";
            bottomBorder = "PLLLLLLLLO";
        }
        public ChessISDiagramAdapter()
        {
            InitTables();
        }

        public override string FontName { get { return "ISDiagram"; } }

        /// <summary>
        /// Any color other than Black reads the white-square table, and an unknown piece character
        /// throws KeyNotFoundException.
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
        /// <summary>
        /// Pieces are entered before the empty-square glyphs. Every key of both tables must be
        /// present before the base class builds its reverse lookup, since that lookup queries each
        /// piece on both colors.
        /// </summary>
        private void InitTables()
        {
            InitWhitePieces();
            InitBlackPieces();
            onBlack[' '] = '@';
            onWhite[' '] = '?';
        }
        void InitWhitePieces()
        {
            onWhite['K'] = '5';
            onBlack['K'] = '6';

            onWhite['Q'] = '1';
            onBlack['Q'] = '2';

            onWhite['R'] = '-';
            onBlack['R'] = '.';

            onWhite['B'] = ')';
            onBlack['B'] = '*';

            onWhite['N'] = '%';
            onBlack['N'] = '&';

            onWhite['P'] = '!';
            onBlack['P'] = '"';

        }

        void InitBlackPieces()
        {
            onWhite['k'] = '7';
            onBlack['k'] = '8';

            onWhite['q'] = '3';
            onBlack['q'] = '4';

            onWhite['r'] = '/';
            onBlack['r'] = '0';

            onWhite['b'] = '+';
            onBlack['b'] = ',';

            onWhite['n'] = '\'';
            onBlack['n'] = '(';

            onWhite['p'] = '#';
            onBlack['p'] = '$';

        }


    }
}
