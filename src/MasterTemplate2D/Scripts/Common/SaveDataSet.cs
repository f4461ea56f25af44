/*
 * Serializable container of character summaries keyed by character name, which Gatekeeper stores
 * encrypted as JSON.
 */
using System;
using System.Collections.Generic;

namespace SyvoNo.Triglav
{
  [Serializable]
  public class SaveDataSet
  {
    public Dictionary<string, CharacterSummary> characters = new Dictionary<string, CharacterSummary>();
  }
}
