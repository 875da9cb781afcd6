/*
 * Declares colour enums and a contract for converting board pieces to and from characters of a
 * named font, plus border strings for drawing the board as text.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using System.Runtime.CompilerServices;

namespace AlveBex;

internal enum PieceColor { White, Black, Irrelevant }

internal enum SquareColor { White, Black }

internal interface IPieceFontAdapter
{
	string FontName { get; }
	bool IsBlindfold { get; }
	/// <summary>
	/// Takes the square colour as well as the piece, so an implementation can return different
	/// glyphs for the same piece on white and black squares.
	/// </summary>
	char GetFontCharForPiece(char piece, SquareColor color);
	char GetPieceForFontChar(char fontChar);
	string TopBorder { get; }
	string BottomBorder { get; }
	string RightBorder { get; }
	string GetRightBorder(int rowNumber);
	string LeftBorder { get; }
	char LeftBorderPseudoFen { get; }
	char RightBorderPseudoFen { get; }
}
