/*
 * Treats two users as equal when their Id values match; two nulls compare equal, but GetHashCode
 * dereferences its argument.
 */
using System.Collections.Generic;
using Velbedex.Core.Models;

namespace Velbedex.Core.Managers.General
{
    internal class UserComparer : IEqualityComparer<UserModel>
    {
        public bool Equals(UserModel x, UserModel y)
        {
            return x?.Id == y?.Id;
        }

        public int GetHashCode(UserModel obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
