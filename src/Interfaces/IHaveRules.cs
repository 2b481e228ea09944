/*
 * Lets a component receive a rule of one ModeRule subtype.
 */
using ModeSystem.Rules;

namespace Interfaces
{
    public interface IHaveRules<T> where T : ModeRule
    {
        public void SetRule(T rule);
    }
}
