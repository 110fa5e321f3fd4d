namespace Velbedex.Core.Models.Common
{
    /// <summary>
    /// Empty on purpose: any public property would be serialized into request bodies.
    /// </summary>
    public class BaseModel
    {
    }
}
