/// <summary>
/// Room definition carrying only a localized name on top of ModelBase.
/// </summary>
public class RoomModel : ModelBase
{
  public LocalizationPacket Name;
}
