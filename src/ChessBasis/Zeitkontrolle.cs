/*
 * Builds the list of selectable time controls from "minutes+seconds" words. A word without "+"
 * ("ohne") leaves the player untimed, while the engine still gets 3 minutes plus 2 seconds. Typ
 * sorts each control into a speed class.
 */
using WelmeTor;
using static WelmeTor.Ext;
using System;
using System.Linq;

namespace ChessBasis {
public class Zeitkontrolle { 
  public enum ZkTyp {  None, Bullet, Blitz, Rapid, Classical, Untimed }
  public readonly int? PlayerBaseMin;
  public readonly int? PlayerIncSecs;
  public readonly int EngineBaseMin;
  public readonly int EngineIncSecs;

  public static Li<Zeitkontrolle> Zeitkontrollen = SplitToWords(@"1+0 2+1 3+0 3+2 5+0    5+3 5+5 
                        10+0 10+5 10+10              15+5 15+10 15+15      
                        20+20       30+20 30+30     40+30 45+45     
                        60+30 90+45 ohne")
    .Select(w=>new Zeitkontrolle(w)).ToLi();

  private Zeitkontrolle(string baseMinPlusIncSecs) {
    var fields = baseMinPlusIncSecs.Split('+');
    // A single field means untimed: the player values stay null and the engine gets fixed
    // defaults.
    if (fields.Length==1) {
      PlayerIncSecs = PlayerBaseMin = null;
      EngineBaseMin = 3;
      EngineIncSecs = 2;
    } else {
      PlayerBaseMin = EngineBaseMin = fields[0].ToInt();
      PlayerIncSecs = EngineIncSecs = fields[1].ToInt();
    }
  }
  public ZkTyp Typ {
    get {
      if (PlayerBaseMin == null) return ZkTyp.Untimed;
      // Example: 15+10 gives 15 + 20/3 ≈ 21.7, which is Rapid, and 2+1 gives about 2.67, which is
      // Bullet.
      var time = PlayerBaseMin + PlayerIncSecs*2 / 3.0;
      if (time < 3) return ZkTyp.Bullet;
      if (time < 10) return ZkTyp.Blitz;
      if (time < 30) return ZkTyp.Rapid;
      return ZkTyp.Classical;     // 30 oder mehr
    }
  }
  public override string ToString() { return ToButtonStr; }
  public string ToButtonStr => PlayerBaseMin == null ? "none" : PlayerBaseMin + " + " + PlayerIncSecs;
  /// <summary>
  /// Conversions consumed by the ChessWatch constructor.
  /// </summary>
  public int EngineBaseSecs { get { return EngineBaseMin*60; } }
  public int EngineIncMilliSecs { get { return EngineIncSecs*1000; } }
}
}
