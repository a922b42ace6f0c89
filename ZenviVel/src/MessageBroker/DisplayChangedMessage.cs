/*
 * Reports a change in the set of displays as three lists: current, added and removed. The
 * constructor stores the given list references and the setters are private.
 */
using ZenviVel.Models;
using System.Collections.Generic;

namespace ZenviVel.MessageBroker
{
    /// <summary>
    /// DisplayMessage
    /// </summary>
    public class DisplayChangedMessage
    {
        public List<IDisplayModel> CurrentList { get; private set; }

        public List<IDisplayModel> AddItems { get; private set; }

        public List<IDisplayModel> RemoveItems { get; private set; }

        public DisplayChangedMessage(List<IDisplayModel> currentList, List<IDisplayModel> addItems, List<IDisplayModel> removeItems)
        {
            CurrentList = currentList;
            AddItems = addItems;
            RemoveItems = removeItems;
        }
    }
}
