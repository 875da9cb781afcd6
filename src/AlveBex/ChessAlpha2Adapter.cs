/*
 * Maps piece letters (K, Q, R, B, N, P and their lowercase forms) and the empty square to glyphs
 * of the font named "Chess Alpha 2", with one glyph for each square color, and supplies fixed
 * border strings that frame a diagram. Both tables are filled once in the constructor, and the
 * base class later inverts them to read glyphs back.
 */
using System.Collections.Generic;

namespace AlveBex
{
    class ChessAlpha2Adapter : ChessFontAdapter
    {
        private Dictionary<char, char> onWhite = new Dictionary<char, char>();
        private Dictionary<char, char> onBlack = new Dictionary<char, char>();

        public ChessAlpha2Adapter()
        {
            InitTables();
        }

        public override string FontName
        {
            get{ return "Chess Alpha 2";}

        }
        /// <summary>
        /// Any color other than Black reads the white-square table. A piece character outside the
        /// twelve letters and space throws KeyNotFoundException.
        /// </summary>
        public override char GetFontCharForPiece(char piece, SquareColor color)
        {
            char result;

            if (color == SquareColor.Black) result = onBlack[piece];
            else result = onWhite[piece];

            return result;
        }

        public override string TopBorder { get { return "[zzzzzzzz]"; } }

        public override string BottomBorder { get { return "\\{ABCDEFGH\\}"; } }

        public override string RightBorder { get { return "\\\\\\\\\\\\\\\\"; } }

        public override string LeftBorder { get { return "¬“£$%^&*"; } }

        /// <summary>
        /// Returns the same two-backslash string for every row and ignores rowNumber, unlike the
        /// base version, which takes one character of RightBorder per row.
        /// </summary>
        public override string GetRightBorder(int rowNumber) { return "\\\\"; }

        private void InitTables()
        {
            InitWhitePieces();
            InitBlackPieces();
            // Empty squares are keyed by a space, so a blank in the board text also maps to a
            // glyph on either square color.
            onBlack[' '] = '#';
            onWhite[' '] = '\'';
        }
        void InitWhitePieces()
        {
            onWhite['K'] = 'È';
            onBlack['K'] = 'É';

            onWhite['Q'] = 'Æ';
            onBlack['Q'] = 'Ç';

            onWhite['R'] = 'Ä';
            onBlack['R'] = 'Å';

            onWhite['B'] = 'À';
            onBlack['B'] = 'Á';

            onWhite['N'] = 'Â';
            onBlack['N'] = 'Ã';

            onWhite['P'] = 'Ê';
            onBlack['P'] = 'Ë';

        }

        void InitBlackPieces()
        {
            onWhite['k'] = 'è';
            onBlack['k'] = 'é';

            onWhite['q'] = 'æ';
            onBlack['q'] = 'ç';

            onWhite['r'] = 'ä';
            onBlack['r'] = 'å';

            onWhite['b'] = 'à';
            onBlack['b'] = 'á';

            onWhite['n'] = 'â';
            onBlack['n'] = 'ã';

            onWhite['p'] = 'ê';
            onBlack['p'] = 'ë';

        }
    }
}
