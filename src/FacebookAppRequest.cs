using System.Collections.Generic;

/// <summary>
/// One app request that the player has received on Facebook.
/// </summary>
public class FacebookAppRequest
{
    public Dictionary<string, object> ApplicationDictionary;
    public string CreatedTime;
    public string Data;
    public string Message;
    public string ID;
    public Dictionary<string, object> FromDictionary;
    public Dictionary<string, object> ToDictionary;
}
