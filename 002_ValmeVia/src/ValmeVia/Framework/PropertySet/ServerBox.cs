/*
 * Holds data passed around with server box and reward responses. ServerBox pairs a box id with a
 * callback, and ServerReward collects a reward state, role and item lists, cup and streak
 * counters, and a callback. The counters default to -1 when they are not passed.
 */
using System;
using System.Collections.Generic;
using ValmeVia.Framework.EnumSet;
using KnifeCommonProto;

namespace ValmeVia.Framework.PropertySet
{
    public class ServerBox
    {
        public System.Action onBack;
        public int boxId = -1;

        public ServerBox(int _boxId, System.Action _onBack)
        {
            this.boxId = _boxId;
            this.onBack = _onBack;

        }

    }
    public class ServerReward
    {
        public RewardState rewardState;
        public List<Role> roles = new List<Role>();
        public List<Item> items = new List<Item>();
        public int boxId = -1;
        public Action<ServerReward> onBack;
        public int conWins = -1;
        public int conFails = -1;
        public int cupNum = -1;

        public ServerReward(RewardState _rewardState, int _boxId, List<Role> _roles, List<Item> _items, int _cupNum = -1, int _wins = -1, int _fails = -1, Action<ServerReward> _onBack = null)
        {
            this.rewardState = _rewardState;
            this.boxId = _boxId;
            if (_roles != null)
            {
                // Copies the given lists, so later changes to the caller's lists don't reach this
                // reward, and a null list keeps the empty default.
                this.roles = new List<Role>(_roles.ToArray());
            }
            if (_items != null)
            {
                this.items = new List<Item>(_items.ToArray());
            }
            this.cupNum = _cupNum;
            this.conWins = _wins;
            this.conFails = _fails;
            this.onBack = _onBack;
        }

        public int GetCoinNum()
        {
            // Takes the first item whose id matches ItemID.Coin and returns its count as an int,
            // or 0 when there is no such item.
            var temp = items.Find(obj => { return obj.itemID == (uint)ItemID.Coin; });
            if (temp != null)
            {
                return (int)temp.count;
            }
            return 0;
        }
    }


}
