/*
 * Presentation hint that carries an ordered list of view model types, each paired with a
 * navigation parameter object.
 */
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;

namespace Velbedex.Core.ViewModels
{
    public class NavigationModel
    {
        public System.Type ViewModel { get; set; }
        public object Parameter { get; set; }
    } 

    public class DeepLinkPresentationHint : MvxPresentationHint
    {
        public IList<NavigationModel> List { get; set; }
    }
}
