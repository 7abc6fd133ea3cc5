/// <summary>
/// The settings of one rewarded-video ad an Advert shows.
/// </summary>
public class VideoAdData
{
}
