/*
 * Holds a floor's number and its English and Japanese names, and formats the number for display.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public struct FloorNameDataSet {
    public int number;
    //英語表記名
    public string en;
    //日本語表記名
    public string jp;

    public FloorNameDataSet (int number, string en, string jp) {
      this.number = number;
      this.en = en;
      this.jp = jp;
    }

    public string getFloorNumberString () {
      // Non-negative numbers get two digits and negative ones a B prefix: 3 gives 03, 12 gives 12
      // and -2 gives B2.
      return number >= 0 ? number.ToString ("D2") : "B" + Mathf.Abs (number).ToString ();
    }
  }
}
