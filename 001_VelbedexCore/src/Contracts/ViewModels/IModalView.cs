namespace Velbedex.Core.Contracts.ViewModels
{
    public interface IModalView
    {
    }
}
