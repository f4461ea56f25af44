/*
 * Maps each floor scene name to its floor number and to its English and Japanese display names; a
 * negative number means a basement floor.
 */
using System.Collections.Generic;

namespace SyvoNo.Triglav {
  // フロアシーン名 -> フロア番号(マイナスは地下)と英語/日本語表記名
  public static class FloorNameDefine {
    public static Dictionary<string, FloorNameDataSet> names = new Dictionary<string, FloorNameDataSet> () {
      { "floor01", new FloorNameDataSet (1, "Floor 1", "1階") },
      { "floor02", new FloorNameDataSet (2, "Floor 2", "2階") },
    };
  }
}
