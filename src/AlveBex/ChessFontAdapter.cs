/*
 * Base for chess-font adapters: subclasses supply glyph tables and border strings, and this class
 * adds the reverse lookup from a glyph back to a piece letter or border marker. The reverse
 * dictionary is built lazily on the first GetPieceForFontChar call by asking the subclass for each
 * piece's glyph on both square colors, so the subclass tables must be complete before that call.
 */
using System.Collections.Generic;

namespace AlveBex
{
    internal abstract class ChessFontAdapter : IPieceFontAdapter
    {
        private Dictionary<char, char> dict;

        public abstract char GetFontCharForPiece(char piece, SquareColor color);
        public abstract string TopBorder { get; }
        public abstract string BottomBorder { get; }
        public abstract string RightBorder { get; }
        public abstract string LeftBorder { get; }
        public abstract string FontName { get; }

        public char GetPieceForFontChar(char fontChar)
        {
            if (dict == null) Initialize();
            // Throws KeyNotFoundException for any glyph not produced by the tables or the side
            // borders.
            return dict[fontChar];
        }

        private void Initialize()
        {
            dict = new Dictionary<char, char>();
            InitWhitePieces();
            InitBlackPieces();
            // This is registered after the twelve pieces, so a subclass that reuses an
            // empty-square glyph for pieces gets that glyph read back as a space. In Blindfold3,
            // for example, every piece glyph reads back as empty.
            InitPiece(' ');
            // Every character of each side border is registered, since a font may use a distinct
            // glyph per rank.
            foreach (char c in LeftBorder) dict[c] = LeftBorderPseudoFen;
            foreach (char c in RightBorder) dict[c] = RightBorderPseudoFen;

        }

        public virtual bool IsBlindfold { get { return false; } }

        /// <summary>
        /// rowNumber indexes the border string directly, so it must be from 0 to Length minus one
        /// (0 to 7 for an eight-character border), or Substring throws ArgumentOutOfRangeException.
        /// </summary>
        public virtual string GetRightBorder(int rowNumber)
        {
            return RightBorder.Substring(rowNumber, 1);
        }

        public virtual string GetLeftBorder(int rowNumber)
        {
            return LeftBorder.Substring(rowNumber, 1);
        }

        public char LeftBorderPseudoFen { get { return 'I'; } }
        public char RightBorderPseudoFen { get { return '/'; } }

        /// <summary>
        /// Later writes overwrite earlier ones, so when several pieces share a glyph the piece
        /// registered last wins. With Blindfold1, 'x' reads back as 'P' because 'P' is the last
        /// white piece entered.
        /// </summary>
        void InitPiece(char piece)
        {
            dict[GetFontCharForPiece(piece, SquareColor.White)] = piece;
            dict[GetFontCharForPiece(piece, SquareColor.Black)] = piece;
        }
        void InitWhitePieces()
        {
            InitPiece('K');
            InitPiece('Q');
            InitPiece('R');
            InitPiece('B');
            InitPiece('N');
            InitPiece('P');
        }

        void InitBlackPieces()
        {
            InitPiece('k');
            InitPiece('q');
            InitPiece('r');
            InitPiece('b');
            InitPiece('n');
            InitPiece('p');
        }
    }
}
