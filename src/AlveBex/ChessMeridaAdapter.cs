/*
 * Defines the Merida glyph tables and a family of subclasses that reuse its borders and
 * empty-square glyphs. Several subclasses change only FontName. The blindfold line replaces the
 * piece tables instead: Blindfold1 draws every white piece as 'x' or 'X' and every black piece as
 * '.' or ':', Blindfold2 gives white pieces those same dot marks, and Blindfold3 draws all pieces
 * with the empty-square glyphs. The Merida constructor runs the piece overrides through virtual
 * calls, and they write into the protected tables declared there.
 */
using System.Collections.Generic;

namespace AlveBex
{
    internal class ChessCasesAdapter : ChessMeridaAdapter
    {
        public override string FontName
        {
            get{ return "Chess Cases";}

        }
    }

    internal class ChessAdventurerAdapter : ChessMeridaAdapter
    {
        public override string FontName
        {
            get { return "Chess Adventurer"; }

        }
    }
    
    /// <summary>
    /// Sets IsBlindfold to true for this class and every subclass. FontName stays "Chess Merida"
    /// unless a subclass overrides it.
    /// </summary>
    internal class ChessBlindfold1Adapter : ChessMeridaAdapter
    {
        public override bool IsBlindfold
        {
            get { return true; }

        }


        /// <summary>
        /// Every white piece gets the same glyph, lowercase on a white square and uppercase on a
        /// black one, so the piece type is lost but its color stays visible.
        /// </summary>
        protected override void InitWhitePieces()
        {
            onWhite['K'] = 'x';
            onBlack['K'] = 'X';

            onWhite['Q'] = 'x';
            onBlack['Q'] = 'X';

            onWhite['R'] = 'x';
            onBlack['R'] = 'X';

            onWhite['B'] = 'x';
            onBlack['B'] = 'X';

            onWhite['N'] = 'x';
            onBlack['N'] = 'X';

            onWhite['P'] = 'x';
            onBlack['P'] = 'X';

        }

        protected override void InitBlackPieces()
        {
            onWhite['k'] = '.';
            onBlack['k'] = ':';

            onWhite['q'] = '.';
            onBlack['q'] = ':';

            onWhite['r'] = '.';
            onBlack['r'] = ':';

            onWhite['b'] = '.';
            onBlack['b'] = ':';

            onWhite['n'] = '.';
            onBlack['n'] = ':';

            onWhite['p'] = '.';
            onBlack['p'] = ':';

        }
    }

    internal class ChessQuarterBlindCasesAdapter : ChessBlindfold1Adapter
    {
        public override string FontName
        {
            get{ return "Chess Cases";}

        }
    }

    internal class ChessQuarterBlindAdventurerAdapter : ChessBlindfold1Adapter
    {
        public override string FontName
        {
            get { return "Chess Adventurer"; }

        }
    }

    /// <summary>
    /// Inherits the Blindfold1 black-piece tables and replaces only the white ones, so both colors
    /// share '.' and ':'. In the base reverse lookup, both marks read back as 'p', the last piece
    /// registered.
    /// </summary>
    internal class ChessBlindfold2Adapter : ChessBlindfold1Adapter
    {
        protected override void InitWhitePieces()
        {
            onWhite['K'] = '.';
            onBlack['K'] = ':';

            onWhite['Q'] = '.';
            onBlack['Q'] = ':';

            onWhite['R'] = '.';
            onBlack['R'] = ':';

            onWhite['B'] = '.';
            onBlack['B'] = ':';

            onWhite['N'] = '.';
            onBlack['N'] = ':';

            onWhite['P'] = '.';
            onBlack['P'] = ':';

        }
    }

    internal class ChessHalfBlindCasesAdapter : ChessBlindfold2Adapter
    {
        public override string FontName
        {
            get{ return "Chess Cases";}

        }
    }

    internal class ChessBlindfold3Adapter : ChessBlindfold2Adapter
    {
        public override string FontName
        {
            get{ return "Chess Cases";}

        }
        /// <summary>
        /// Uses exactly the Merida empty-square glyphs (a space on white squares, '+' on black), so
        /// pieces cannot be told apart from empty squares.
        /// </summary>
        protected override void InitWhitePieces()
        {
            onWhite['K'] = ' ';
            onBlack['K'] = '+';

            onWhite['Q'] = ' ';
            onBlack['Q'] = '+';

            onWhite['R'] = ' ';
            onBlack['R'] = '+';

            onWhite['B'] = ' ';
            onBlack['B'] = '+';

            onWhite['N'] = ' ';
            onBlack['N'] = '+';

            onWhite['P'] = ' ';
            onBlack['P'] = '+';

        }

        protected override void InitBlackPieces()
        {
            onWhite['k'] = ' ';
            onBlack['k'] = '+';

            onWhite['q'] = ' ';
            onBlack['q'] = '+';

            onWhite['r'] = ' ';
            onBlack['r'] = '+';

            onWhite['b'] = ' ';
            onBlack['b'] = '+';

            onWhite['n'] = ' ';
            onBlack['n'] = '+';

            onWhite['p'] = ' ';
            onBlack['p'] = '+';

        }

    }

    internal class ChessHalfBlindAdventurerAdapter : ChessBlindfold2Adapter
    {
        public override string FontName
        {
            get { return "Chess Adventurer"; }
        }
    }

    internal class ChessMeridaAdapter : ChessFontAdapter
    {
        /// <summary>
        /// Built in the static constructor because it is computed from character codes rather than
        /// written as a literal.
        /// </summary>
        static string leftBorder;
        const string topBorder = "!\"\"\"\"\"\"\"\"#";
        const string rightBorder = "%%%%%%%%";
        static string bottomBorder;

        protected Dictionary<char, char> onWhite = new Dictionary<char, char>();
        protected Dictionary<char, char> onBlack = new Dictionary<char, char>();
        /// <summary>
        /// The left border is the eight characters with codes 224 to 231, one per rank. The bottom
        /// border is '/', then codes 232 to 239, then ')', ten characters in all.
        /// </summary>
        static ChessMeridaAdapter()
        {
            leftBorder = "";
            for (int i=224; i<=231; i++) 
                leftBorder += System.Convert.ToChar(i);

            bottomBorder = "/";
            for (int i=232; i<=239; i++) 
                bottomBorder += System.Convert.ToChar(i);
            bottomBorder += ")";
        }
        /// <summary>
        /// InitTables calls virtual methods, so a subclass override runs before that subclass's
        /// constructor body. Overrides can rely on onWhite and onBlack existing, because field
        /// initializers run before this body, but not on fields set in their own constructors.
        /// </summary>
        public ChessMeridaAdapter()
        {
            InitTables();
        }

        public override string FontName { get { return "Chess Merida"; } }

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
        /// The empty-square entries are written after the piece calls, so any space key set by an
        /// override is overwritten here.
        /// </summary>
        private void InitTables()
        {
            InitWhitePieces();
            InitBlackPieces();
            onBlack[' '] = '+';
            onWhite[' '] = ' ';
        }
        /// <summary>
        /// Each white piece uses the lowercase letter of its own type on white squares and the
        /// uppercase letter on black squares.
        /// </summary>
        protected virtual void InitWhitePieces()
        {
            onWhite['K'] = 'k';
            onBlack['K'] = 'K';

            onWhite['Q'] = 'q';
            onBlack['Q'] = 'Q';

            onWhite['R'] = 'r';
            onBlack['R'] = 'R';

            onWhite['B'] = 'b';
            onBlack['B'] = 'B';

            onWhite['N'] = 'n';
            onBlack['N'] = 'N';

            onWhite['P'] = 'p';
            onBlack['P'] = 'P';

        }

        /// <summary>
        /// Each black piece uses a letter different from its type, lowercase on white squares and
        /// uppercase on black, so no glyph is shared with a white piece.
        /// </summary>
        protected virtual void InitBlackPieces()
        {
            onWhite['k'] = 'l';
            onBlack['k'] = 'L';

            onWhite['q'] = 'w';
            onBlack['q'] = 'W';

            onWhite['r'] = 't';
            onBlack['r'] = 'T';

            onWhite['b'] = 'v';
            onBlack['b'] = 'V';

            onWhite['n'] = 'm';
            onBlack['n'] = 'M';

            onWhite['p'] = 'o';
            onBlack['p'] = 'O';

        }
    }
}
