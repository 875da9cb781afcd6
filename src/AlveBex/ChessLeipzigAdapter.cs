/*
 * Reuses every Merida table and border and overrides only the font name.
 */
namespace AlveBex
{

    internal class ChessLeipzigAdapter : ChessMeridaAdapter
    {
        public override string FontName
        {
            get{ return "Chess Leipzig";}

        }
    }
}
