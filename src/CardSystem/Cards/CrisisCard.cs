/*
 * A crisis card behaves exactly like an action card and adds no members of its own.
 */
using Enums;
using Managers;
using UnityEngine;

namespace CardSystem.Cards
{
    public class CrisisCard : ActionCard
    {
        
    }
}
