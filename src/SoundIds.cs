/// <summary>
/// Indexes of SoundManager.clips
/// </summary>
public static class SoundIds {
    public const int SOUND_SHOOT = 0;
    public const int SOUND_SHOOT_LONG = 1;
    public const int SOUND_TARGET = 2;
    public const int SOUND_PREFECT = 3;
}
