/*
 * Keeps a chess position on an 8×8 array indexed by file, then rank, with rank 0 as the first
 * rank. ChessGameFromFen is the only way to get a game, since the constructor is private; it fills
 * the board and the FEN fields and then sets GameState. MakeMove checks a move through
 * IsValidMove, which applies the piece's own rule and then plays the move on a copied board to
 * test for check. Place then moves the pieces, and the clocks, castling rights, turn and state are
 * updated after it. UpdateGameState counts the legal moves with GetValidMoves, so every state
 * change re-tests every source and destination pair of the side to move.
 */
using WelmeTor;

namespace ChessBasis;
/// <summary>
/// A position with its game: the pieces, the side to move, castling rights, the en-passant square
/// and the clocks of the FEN, the moves played and the state (check, mate, stalemate).
/// </summary>
public class ChessGame
{
   public const string StartFen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
   /// <summary>
   /// IsEndOfGame tests membership in these three arrays, so Normal and the in-check states never
   /// end a game.
   /// </summary>
   public static readonly GameState[] WhiteWinStates = { GameState.BlackCheckmated, GameState.BlackFlagged };
   public static readonly GameState[] BlackWinStates = { GameState.WhiteCheckmated, GameState.WhiteFlagged };
   public static readonly GameState[] RemisStates = { GameState.Stalemate };

   private Piece[,] board = new Piece[8, 8];

   private ChessGame()
   { }

   public Piece this[Linie linie, Reihe reihe] => board[(int)linie, (int)reihe];
   public Piece this[Feld feld] => this[feld.Linie, feld.Reihe];

   public Player WhoseTurn { get; private set; }
   public bool CanWhiteCastleKingSide { get; private set; }
   public bool CanWhiteCastleQueenSide { get; private set; }
   public bool CanBlackCastleKingSide { get; private set; }
   public bool CanBlackCastleQueenSide { get; private set; }
   public Feld? EnPassantFeld { get; private set; }
   public int HalfMoveClock { get; private set; }
   public int FullMoveNumber { get; private set; } = 1;
   public Li<Move> Moves { get; } = new();
   public GameState GameState { get; private set; }
   public bool IsEndOfGame => WhiteWinStates.Contains(GameState) || BlackWinStates.Contains(GameState) || RemisStates.Contains(GameState);

   public static ChessGame ChessGameFromFen(string fen)
   {
      // Only the piece placement is required: a missing side gives White, missing castling gives
      // no rights, a missing en-passant field gives none, and missing clocks give 0 and 1.
      var f = fen.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
      var game = new ChessGame();
      var ranks = f[0].Split('/');
      if (ranks.Length != 8) throw new ArgumentException("FEN needs 8 ranks", nameof(fen));
      // FEN lists the eighth rank first, so rank index r reads ranks[7 - r]. Within a rank a digit
      // skips that many files: "3p4" puts a black pawn on file D (index 3) and leaves l at 4.
      for (int r = 0; r < 8; r++)
      {
         int l = 0;
         foreach (char c in ranks[7 - r])
         {
            if (char.IsDigit(c)) l += c - '0';
            else game.board[l++, r] = PieceOfFenChar(c);
         }
      }
      game.WhoseTurn = f.Length > 1 && f[1] == "b" ? Player.Black : Player.White;
      var castling = f.Length > 2 ? f[2] : "-";
      game.CanWhiteCastleKingSide = castling.Contains('K');
      game.CanWhiteCastleQueenSide = castling.Contains('Q');
      game.CanBlackCastleKingSide = castling.Contains('k');
      game.CanBlackCastleQueenSide = castling.Contains('q');
      game.EnPassantFeld = f.Length > 3 && f[3] != "-" ? Feld.Create(f[3]) : null;
      game.HalfMoveClock = f.Length > 4 ? f[4].ToInt() : 0;
      game.FullMoveNumber = f.Length > 5 ? f[5].ToInt() : 1;
      game.UpdateGameState();
      return game;
   }

   public string Fen
   {
      get
      {
         var ranks = new string[8];
         // Ranks are written from the eighth down. Each run of empty squares is counted and
         // written as a digit, either before the next piece or at the rank's end, so a rank
         // holding only a white pawn on E gives "4P3".
         for (int r = 7; r >= 0; r--)
         {
            int empty = 0;
            foreach (Linie l in Enum.GetValues<Linie>())
            {
               var p = board[(int)l, r];
               if (p == null) { empty++; continue; }
               ranks[7 - r] += (empty > 0 ? empty.ToString() : "") + ChessUtilities.FenCharOfPiece(p);
               empty = 0;
            }
            if (empty > 0) ranks[7 - r] += empty;
         }
         var castling = (CanWhiteCastleKingSide ? "K" : "") + (CanWhiteCastleQueenSide ? "Q" : "") + (CanBlackCastleKingSide ? "k" : "") + (CanBlackCastleQueenSide ? "q" : "");
         return $"{string.Join('/', ranks)} {(WhoseTurn == Player.White ? 'w' : 'b')} {(castling == "" ? "-" : castling)} "
            + $"{EnPassantFeld?.ToString().ToLowerInvariant() ?? "-"} {HalfMoveClock} {FullMoveNumber}";
      }
   }

   /// <summary>
   /// True when a square strictly between the two squares of a line (rank, file or diagonal) holds
   /// a piece.
   /// </summary>
   public bool IsTherePieceInBetween(Feld from, Feld to)
   {
      // The step is the sign of each difference, so c1 to f4 steps by (1,1) and looks at d2 and
      // e3. Both squares must lie on one rank, file or diagonal for the walk to reach to.
      int dx = Math.Sign(to.Linie - from.Linie), dy = Math.Sign(to.Reihe - from.Reihe);
      for (int l = (int)from.Linie + dx, r = (int)from.Reihe + dy; (l, r) != ((int)to.Linie, (int)to.Reihe); l += dx, r += dy)
         if (board[l, r] != null) return true;
      return false;
   }

   /// <summary>
   /// True when the mover's king stands attacked after the move.
   /// </summary>
   public bool PlayerWillBeInCheck(Move move)
   {
      // The copy gets only the board and the en-passant square. Clone copies the piece references,
      // and Place only reassigns array slots, so this game's own board is left as it was.
      var after = new ChessGame { board = (Piece[,])board.Clone(), EnPassantFeld = EnPassantFeld };
      after.Place(move);
      return after.IsInCheck(move.Player);
   }

   public bool IsValidMove(Move move)
   {
      var piece = this[move.Source];
      var target = this[move.Destination];
      // The ownership and turn tests run before the piece's rule, and the check test runs last, so
      // the board copy is made only for moves that pass everything else.
      return piece != null && piece.Owner == WhoseTurn && move.Player == WhoseTurn && !IsEndOfGame
         && (target == null || target.Owner != piece.Owner) && piece.IsValidGameMove(move, this) && !PlayerWillBeInCheck(move);
   }

   /// <summary>
   /// The legal moves of the side to move; a promotion comes once, with no piece given.
   /// </summary>
   public Li<Move> GetValidMoves()
   {
      // Each own piece is tried against all 63 other squares, and each pair goes through the full
      // IsValidMove.
      var moves = new Li<Move>();
      foreach (var from in AllFelder.Where(f => this[f]?.Owner == WhoseTurn))
         moves.AddRange(AllFelder.Select(to => new Move(from, to, WhoseTurn)).Where(m => m.Source != m.Destination && IsValidMove(m)));
      return moves;
   }

   /// <summary>
   /// Plays the move; with shallValidate an illegal move is refused (false) and nothing changes.
   /// </summary>
   public bool MakeMove(Move move, bool shallValidate)
   {
      if (shallValidate && !IsValidMove(move)) return false;
      var piece = this[move.Source];
      // Both values are read before Place overwrites the destination; a pawn move or a capture
      // resets the clock. For e2e4 the en-passant square is on file E and rank (1 + 3) / 2 = 2,
      // that is e3.
      HalfMoveClock = piece.IsPawn || this[move.Destination] != null ? 0 : HalfMoveClock + 1;
      EnPassantFeld = piece.IsPawn && move.GetAbsDeltaY() == 2 ? new Feld(move.Source.Linie, (Reihe)(((int)move.Source.Reihe + (int)move.Destination.Reihe) / 2)) : null;
      Place(move);
      // A king move ends both castling rights, a rook leaving or lost on its corner that side's.
      bool touched(Linie l, Reihe r) => move.Source == new Feld(l, r) || move.Destination == new Feld(l, r) || move.Source == new Feld(Linie.E, r) && piece.IsKing;
      // A move of White's king from e1 makes touched true for both white corners, so both white
      // rights drop. A capture landing on h8 drops Black's king-side right.
      CanWhiteCastleKingSide &= !touched(Linie.H, Reihe.First);
      CanWhiteCastleQueenSide &= !touched(Linie.A, Reihe.First);
      CanBlackCastleKingSide &= !touched(Linie.H, Reihe.Eighth);
      CanBlackCastleQueenSide &= !touched(Linie.A, Reihe.Eighth);
      // The full-move number grows after Black's move, before the turn passes. UpdateGameState
      // then judges the side that is now to move.
      if (WhoseTurn == Player.Black) FullMoveNumber++;
      WhoseTurn = ChessUtilities.Opponent(WhoseTurn);
      Moves.Add(move);
      UpdateGameState();
      return true;
   }

   /// <summary>
   /// Ends the game: the player's time ran out.
   /// </summary>
   public void SetFlagFall(Player player) => GameState = player == Player.White ? GameState.WhiteFlagged : GameState.BlackFlagged;

   /// <summary>
   /// Index i gives file i % 8 and rank i / 8, so 12 gives e2.
   /// </summary>
   private static IEnumerable<Feld> AllFelder => Enumerable.Range(0, 64).Select(i => new Feld((Linie)(i % 8), (Reihe)(i / 8)));

   /// <summary>
   /// Moves the pieces without any check: castling also moves the rook, en passant takes the pawn
   /// and a pawn on the last rank becomes the move's piece.
   /// </summary>
   private void Place(Move move)
   {
      var piece = this[move.Source];
      int r = (int)move.Source.Reihe;
      // A pawn moving diagonally to an empty square captures en passant: the taken pawn stands on
      // the destination file and the source rank. This test must run before the destination is
      // filled.
      if (piece.IsPawn && move.GetAbsDeltaX() == 1 && this[move.Destination] == null)
         board[(int)move.Destination.Linie, r] = null;
      // A king moving two files castles: the rook goes from H to F when the king lands on G,
      // otherwise from A to D.
      if (piece.IsKing && move.GetAbsDeltaX() == 2)
      {
         bool kingSide = move.Destination.Linie == Linie.G;
         board[kingSide ? 5 : 3, r] = board[kingSide ? 7 : 0, r];
         board[kingSide ? 7 : 0, r] = null;
      }
      // A null PromoteTo gives a queen, and the new piece's owner comes from the pawn, not from
      // the letter's case.
      if (piece.IsPawn && (move.Destination.Reihe == Reihe.First || move.Destination.Reihe == Reihe.Eighth))
         piece = PieceOfFenChar(PawnPromotionHelper.GetChar(move.PromoteTo ?? PawnPromotion.Queen)[0], piece.Owner);
      board[(int)move.Destination.Linie, (int)move.Destination.Reihe] = piece;
      board[(int)move.Source.Linie, r] = null;
   }

   private bool IsInCheck(Player player)
   {
      // Each opponent piece is tested, one by one, against the king's square.
      var king = AllFelder.FirstOrDefault(f => this[f] is King k && k.Owner == player);
      return AllFelder.Any(f => this[f] != null && this[f].Owner != player && Attacks(f, king));
   }

   private bool Attacks(Feld from, Feld to)
   {
      var piece = this[from];
      var m = new Move(from, to, piece.Owner);
      // A king attacks only its eight neighbours, and a pawn only the two squares diagonally
      // forward: a white pawn on d4 attacks c5 and e5, and a straight push never counts as an
      // attack. Other pieces use their move rule.
      if (piece.IsKing) return m.GetAbsDeltaX() <= 1 && m.GetAbsDeltaY() <= 1;
      if (piece.IsPawn) return m.GetAbsDeltaX() == 1 && to.Reihe - from.Reihe == (piece.Owner == Player.White ? 1 : -1);
      return piece.IsValidGameMove(m, this);
   }

   private void UpdateGameState()
   {
      bool inCheck = IsInCheck(WhoseTurn);
      bool white = WhoseTurn == Player.White;
      // Set first: the king's castling rule reads it while the moves are counted.
      GameState = !inCheck ? GameState.Normal : white ? GameState.WhiteInCheck : GameState.BlackInCheck;
      // With no legal move, the position is mate when the side is in check and stalemate
      // otherwise.
      if (GetValidMoves().IsEmpty)
         GameState = !inCheck ? GameState.Stalemate : white ? GameState.WhiteCheckmated : GameState.BlackCheckmated;
   }

   /// <summary>
   /// Upper-case letters are White's and lower-case letters Black's; an unknown letter throws
   /// ArgumentException.
   /// </summary>
   private static Piece PieceOfFenChar(char c) => PieceOfFenChar(c, char.IsUpper(c) ? Player.White : Player.Black);

   private static Piece PieceOfFenChar(char c, Player player) => char.ToUpperInvariant(c) switch
   {
      'P' => new Pawn(player),
      'N' => new Knight(player),
      'B' => new Bishop(player),
      'R' => new Rook(player),
      'Q' => new Queen(player),
      'K' => new King(player),
      _ => throw new ArgumentException("No piece: " + c, nameof(c))
   };

   public override string ToString() => Fen;
}
