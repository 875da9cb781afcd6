/*
 * Defines the roster of computer opponents, parsed once from an embedded comma-separated table
 * into the static Players list sorted by OuterElo. Each row gives an outer rating, an inner
 * rating, a name or English=German pair, an opening book, a Hash value and a config name. A zero
 * outer rating is replaced by a polynomial in the inner rating, chosen by config, and the outer
 * rating also sets how many plies the opponent may take from books. GetBookMove asks the row's own
 * book first, then a second book picked by rating and name hash, and drops both once the game
 * passes book depth.
 */
using System;
using System.Linq;
using WelmeTor;
using ChessBasis;

namespace ChessKnocker
{
    class Personality : IPersonality
    {
        /// <summary>
        /// Null until the public CreatePlayers runs; later calls return early, so the table is
        /// parsed only once.
        /// </summary>
        public static Li<Personality> Players;

        private Li<double> PolynomialParams;
        public readonly int InnerElo;
        public readonly int OuterElo;
        public readonly int Hash;
        public readonly int Id;
        public readonly string ConfigFileName;
        private readonly string name;
        static Li<Tuple<int, string>> books;
        PolyglotBook book;
        PolyglotBook book2;

        /// <summary>
        /// Compares against the displayed Name, which is the German part of a pair when the roster
        /// was built for DE; returns null when no player matches.
        /// </summary>
        public static Personality Get(string name) { return Players.FirstOrDefault(p => p.Name == name); }

        public static void CreatePlayers(string sprache)
        {
            if (Players != null)
                return;

            // Columns per row: outer Elo (0 means compute it), inner Elo, name or English=German
            // pair, book base name without .bin, Hash, config name without .json.
            var s = @"  
        // Ratings done. MadChess.
    0,  100, Monkey=Affe, empty,    12, mc.cfg240309;
    0,  300, Bear=Bär,    Tca2050,  12, mc.cfg240309;
    0,  400, Lion=Löwe,   Zv2300,   12, mc.cfg240309;
    0,  500, Rat=Ratte,   Pe1600,   12, mc.cfg240309;
    0,  600, Panda,       Tca2050,  12, mc.cfg240309;
    0,  700, Crocodile=Krokodil,      Qs1450, 14, mc.cfg240309;
    0,  800, Kajaani Lyhyt,  Pj1450, 16, mc.cfg240309;
    0,  900, Paolina Krolik, Javi1750, 18, mc.cfg240309;
    0, 1000, Ornella Pitone, ceme1920, 20, mc.cfg240309;
    0, 1100, Grigori, Da1550,  22, mc.cfg240309;
    0, 1200, Aripert, Kk2440,  24, mc.cfg240309;
    0, 1300, Hristo,  Mo2180,  26, mc.cfg240309;
    0, 1400, Carlos,  smyslov,     28, mc.cfg240309;
    0, 1500, Chimal-Mat,  Qs1450,  30, mc.cfg240309;
    0, 1600, Kau Matangi, Tca2050, 32, mc.cfg240309;
    0, 1700, Attila,      karpov,    34, mc.cfg240309;
    0, 1800, Yasmin Corto, kasparov, 36, mc.cfg240309;
    0, 1900, Jin Chen,    Ga1900,    38, mc.cfg240309;
    0, 2000, Antiphon,    Ag2000,    40, mc.cfg240309;
    0, 2100, Leader Hare, Ch2100,    42, mc.cfg240309;
    0, 2200, Wilma,       Ch2250,    44, mc.cfg240309;
    0, 2400, Kinghunter=Königsjäger,  Zv2300,    48, mc.cfg240309;

     // Ratings done. Blule.
    0,  101, Kolibri,    We1700,   2, mc.0312blule;
    0,  250, Canary,     smyslov,  5, mc.0312blule;
    0,  500, Sparrow=Spatz,    Pj1450,   10, mc.0312blule;
    0,  750, Chicken=Huhn,     Pc1800,   15, mc.0312blule;
    0,  875, Turkey=Truthahn,  guide,    18, mc.0312blule;
    0, 1000, Blackbird=Amsel,  Da1550,   20, mc.0312blule;
    1495, 1250, Emu,           Ga1900,   25, mc.0312blule;
    0, 1500, Parakeet=Sittich, Ia2660,   30, mc.0312blule;
    0, 1750, Kea,              Jack1918, 35, mc.0312blule;
    0, 2000, Magpie=Elster,    Javi1750, 40, mc.0312blule;
    0, 2250, Crow=Krähe,       kasparov, 45, mc.0312blule;
    0, 2500, Parrot=Papagei,   Kk2440,   50, mc.0312blule;

    // Ratings done. Lethib.
    0,  500, Coot=Bläßhuhn,    Tca2050, 8, mc.0312lethib;
    0,  800, Duck=Ente,        Qs1450,  8, mc.0312lethib;
    0, 1100, Gannet=Basstölpel,guide,   8, mc.0312lethib;
    0, 1400, Goose=Gans,    Ro1600,  8, mc.0312lethib;
    0, 1700, Swan=Schwan,   Ag2000,  8, mc.0312lethib;
    0, 1850, Seagull=Möwe, axel1950, 8, mc.0312lethib;
    0, 2000, Pinguin,      Ob2600,   8, mc.0312lethib;
    0, 2300, Pelican=Pelikan, Ch2250,   8, mc.0312lethib;

    // Ratings done. Memo.
    0,  600, Ladybug=Marienkäfer,   Ag2000,  8, mc.0408memo;
    0,  900, Firebug=Feuerkäfer,    Pj1450,  8, mc.0408memo;
    0, 1200, May beetle=Maikäfer,   guide,   8, mc.0408memo;
    0, 1350, Bee=Biene,         Zv2300,  8, mc.0408memo;
    0, 1500, Fly=Fliege,       Jack1918, 8, mc.0408memo;
    0, 1650, Ant=Ameise,       We1700,   8, mc.0408memo;
    0, 1800, Wasp=Wespe,       Kk2440,   8, mc.0408memo;
    0, 1950, Hornet=Hornisse,   Javi1750, 8, mc.0408memo;
    0, 2100, Dragonfly=Libelle, Mo2180,   8, mc.0408memo;
    0, 2400, Moskito,   Ob2600,           8, mc.0408memo;

    // Ratings done. Obst.
    0,  101, Berry=Beere,   Ro1600,   8, mc.0316fruit;
    0,  433, Grape=Traube,  guide,    8, mc.0316fruit;
    0,  700, Fig=Feige,     Pj1450,   8, mc.0316fruit;
    0,  833, Cherry=Kirsche, Mo2180,   8, mc.0316fruit;
    0,  967, Pear=Birne,     Da1550,   8, mc.0316fruit;
    0, 1233, Banana=Banane,  ceme1920, 8, mc.0316fruit;
    0, 1500, Apple=Apfel,    Zv2300,   8, mc.0316fruit;
    0, 1633, Kaki,           Tca2050,  8, mc.0316fruit;
    0, 1766, Plum=Pflaume,   Da1550,   8, mc.0316fruit;
    0, 1899, Mandarin=Mandarine, axel1950,32, mc.0316fruit;
    0, 2033, Orange,             karpov,  32, mc.0316fruit;
    0, 2300, Pineapple=Ananas,   Kk2440,  64, mc.0316fruit;
    0, 2566, Mango,              smyslov, 64, mc.0316fruit;

    // Ratings done. Kaiser.
    0,   101, Varus,      guide,   8, mc.0328kaiser;
    0,   600, Agrippa,    Ga1900,   8, mc.0328kaiser;
    0,   850, Drusus,     Da1550,   8, mc.0328kaiser;
    0,   975, Messalina,  Ag2000,   8, mc.0328kaiser;
    0,  1100, Maximinus,  Qs1450,   8, mc.0328kaiser;
    0,  1225, Calpurnia,  Javi1750, 8, mc.0328kaiser;
    0,  1350, Tiberius,   empty,    8, mc.0328kaiser;
    0,  1475, Vipsania,   Pe1600,   8, mc.0328kaiser;
    0,  1600, Caligula,   ceme1920, 8, mc.0328kaiser;
    0,  1725, Petronia,   Tca2050,  8, mc.0328kaiser;
    0,  1850, Otho,       Ro1600,   8, mc.0328kaiser;
    0,  1975, Livia,      axel1950, 32, mc.0328kaiser;
    0,  2100, Galba,      kasparov, 64, mc.0328kaiser;
    0,  2225, Octavia,    Mo2180,   64, mc.0328kaiser;
    0,  2350, Mark Aurel, Ch2250,   64, mc.0328kaiser;

";

            // The language code is upper-cased first, so "de" and "DE" both select German names.
            Players = CreatePlayers(sprache.ToUpperInvariant(), s);
        }

        private static Li<Personality> CreatePlayers(string sprache, string s)
        {
            // Semicolons are trimmed from both ends of each line, and lines that then start with
            // // are dropped; Id follows table order, but the list is ordered by OuterElo, which
            // for zero rows is the computed value.
            return s.SplitToLines().Select(p => p.Trim(';')).Where(q => !q.StartsWith("//"))
            .Select(p => new Personality(p, sprache))
            .OrderBy(p => p.OuterElo).ToLi();
        }

        private Personality(string pp, string sprache)
        {
            var p = pp.SplitToWords(",".ToCharArray()).ToLi();

            // Each read pre-increments i, so fields are consumed strictly left to right; the order
            // of these statements must match the table's column order.
            int i = -1;
            OuterElo = p[++i].ToInt();
            InnerElo = p[++i].ToInt();

            var names = p[++i].Split("=");
            // With DE and a pair such as Monkey=Affe, Name becomes Affe and Synonym Monkey;
            // otherwise Name is the first part and Synonym stays null.
            if (names.Length > 1 && sprache == "DE")
            {
                name = names[1];
                Synonym = names[0];
            }
            else
                name = names[0];

            BookName = p[++i] + ".bin";
            // Negative values are stored as -1, non-negative values unchanged.
            Hash = p[++i].ToInt() >= 0 ? p[i].ToInt() : -1;
            var polyN = p[++i];
            ConfigFileName = polyN + ".json";

            // The static counter starts at 0, so the first parsed row gets Id 1.
            Id = ++id;

            if (OuterElo == 0) // ==> The playing strength must be calculated.
            {
                // Coefficients run from the constant term upward; each config name used in the
                // table has a case here.
                switch (polyN)
                {
                    case "mc.0328kaiser":
                        PolynomialParams = new[] { 621.75, -0.1340606, 0.001047968, -0.0000004162967, 0.0000000000525391 }.ToLi();
                        break;
                    case "mc.0316fruit":
                        PolynomialParams = new[] { 653.0000, -0.2924667, 0.00128575, -0.0000005660191, 0.00000000008174080 }.ToLi();
                        break;
                    case "mc.cfg240309":
                        PolynomialParams = new[] { 394.0000, 0.1374125, 0.00007036413, 0.000001225254, -0.0000000008741279, 0.0000000000001685575 }.ToLi();
                        break;
                    case "mc.0312blule":
                        PolynomialParams = new[] { 685.0000, 0.06118264, -0.00003752783, 0.0000009778385, -0.0000000006425924, 0.0000000000001169113 }.ToLi();
                        break;
                    case "mc.0312lethib":
                        PolynomialParams = new[] { 1504.245, -3.487107, 0.005246661, -0.0000026045640, 0.0000000004489338 }.ToLi();
                        break;
                    case "mc.0408memo":
                        PolynomialParams = new[] { 140.6429, 1.047738, -0.00005674603 }.ToLi();
                        break;
                }

                // Example for mc.0408memo with InnerElo 600: 140.6429 + 1.047738*600 -
                // 0.00005674603*360000 is about 748.86, stored as 748.
                OuterElo = GetOuterEloByPolyRegression();
            }
            // Book depth grows with the square of the rating: 1000 gives 1 + 3.5 + 2 = 6 plies,
            // 2000 gives 2 + 14 + 2 = 18, 2500 gives 26 after truncation, and anything above 2500
            // gets 30.
            MaxBookPlies = 
                OuterElo > 2500 ? 30 : (int)(OuterElo / 1000d + 3.5 * OuterElo / 1000d * OuterElo / 1000d + 2d);
        }

        public override string ToString()
        {
            // Drops the four-character ".bin" suffix added in the constructor.
            var bp = BookName.Substring(0, BookName.Length - 4);
            return $"Elo={OuterElo:#000} {Name}  Book={bp} BookDepth={MaxBookPlies} InnerElo={InnerElo}";
        }

        /// <summary>
        /// Evaluates the polynomial by Horner's scheme, so PolynomialParams must have been set by
        /// the constructor's switch.
        /// </summary>
        private int GetOuterEloByPolyRegression()
        {
            var x = InnerElo;
            var y = 0.0;
            // Each step adds the next lower coefficient and multiplies by x; after index 1 the sum
            // equals the sum of c[k]*x^k for k >= 1.
            for (int i = PolynomialParams.Count - 1; i > 0; --i)
            {
                y += PolynomialParams[i];
                y *= x;
            }
            // The constant term is added last, and the cast truncates toward zero.
            return (int)(y + PolynomialParams[0]);
        }

        public Move GetBookMove(ChessGame game)
        {
            Move move = null;
            // Book2 is consulted only when the primary book returns no move; past book depth no
            // lookup happens and null is returned.
            if (game.Moves.Count <= MaxBookPlies)
            {
                move = Book?.GetMoveProportional(game);
                move = move ?? Book2?.GetMoveProportional(game);
            }
            // Releases both cached books once the game is past book depth; a later game with fewer
            // plies reloads them through the lazy getters.
            if (book != null && game.Moves.Count > MaxBookPlies)
            {
                book = null;
                book2 = null;
            }

            return move;
        }

        private readonly string BookName;
        private readonly int MaxBookPlies;
        public string Synonym { get; private set; }
        public string Name { get { return name; } }

        /// <summary>
        /// Both ratings are the fixed OuterElo for every time control, so a game never changes
        /// them.
        /// </summary>
        public int EloAfterLastGame(Zeitkontrolle.ZkTyp zkTyp) { return OuterElo; }
        public int EloBeforeLastGame(Zeitkontrolle.ZkTyp zkTyp) { return OuterElo; }
        /// <summary>
        /// Loads the primary book on first use and keeps it until GetBookMove clears it.
        /// </summary>
        private PolyglotBook Book
        {
            get
            {
                if (book == null)
                    book = PolyglotReader.Instance.Read(BookName);
                return book;
            }
        }

        /// <summary>
        /// The name is computed again only when the cached book2 is null.
        /// </summary>
        private PolyglotBook Book2
        {
            get
            {
                if (book2 == null)
                    book2 = PolyglotReader.Instance.Read(Book2Name(OuterElo, Name, BookName));
                return book2;
            }
        }

        /// <summary>
        /// Picks a second book near outerElo + 100 from the shared list, offset by the player's
        /// name hash so that equal-rated players tend to use different books, and avoids returning
        /// book1Name when a neighbour differs.
        /// </summary>
        private static string Book2Name(int outerElo, string playerName, string book1Name)
        {
            // The book list is read once and shared by all players; FindNextIndex assumes it is
            // sorted by Item1.
            if (books == null)
                books = PolyglotReader.Instance.ReadBookList();

            uint add = playerName.Hash();
            // Lower ratings get a wider spread: 1000 gives 1200/200 + 5 = 11 possible offsets (0
            // to 10), while 2200 and above give 5.
            var bookListSubstSize = (outerElo < 2200 ? 2200 - outerElo : 0) / 200 + 5;
            add = (uint)(add % bookListSubstSize);

            int index = FindNextIndex(books, outerElo + 100);

            index = (int)(index + add);

            // An offset that runs past the end is mirrored to the other side of the base index.
            if (index >= books.Count)
                index = index - 2 * (int)add;

            string bookName = "";
            for (int i = 0; i < 2; ++i)
            {
                // Tries index and then its right neighbour, or its left neighbour at the list end;
                // if both equal book1Name, the last one tried is returned anyway.
                int idx = index + i >= books.Count ? index - i : index + i;
                bookName = books[idx].Item2 + ".bin";
                if (bookName != book1Name)
                    return bookName;
            }

            return bookName;
        }

        /// <summary>
        /// Aufgrund einer sortierten Liste arr wird der Index der größte Zahl gesucht, die nicht größer ist als x.
        /// Die Methode benutzt einen binären Suchalgorithmus mit einer Laufzeit von O(log N).
        /// </summary>
        private static int FindNextIndex(Li<Tuple<int, string>> arr, int x)
        {
            int left = 0;
            int right = arr.Count - 1;

            while (left <= right)
            {
                int middle = (left + right) / 2;

                if (x == arr[middle].Item1)
                    return middle;

                if (x > arr[middle].Item1)
                    left = middle + 1;
                else
                    right = middle - 1;
            }

            // Example with values 1000, 1500, 2000 and x = 1600: the search ends with right = 1,
            // the 1500 entry; an x below every value leaves right = -1, which becomes 0.
            return right <= 0 ? 0 : right;
        }

        /// <summary>
        /// Shared counter behind Id, advanced once per constructed Personality.
        /// </summary>
        static int id;
    }
}
