namespace SyvoNo.Triglav
{
  // AudioSource.priority の値( 0 が最優先 )
  public enum AudioSourcePriority
  {
    High = 0
  }
}
