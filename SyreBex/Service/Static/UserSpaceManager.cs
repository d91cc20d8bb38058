using System;
using System.Collections.Generic;
using System.Linq;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.Business;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 用户空间: queries the user's space from the server into ShareData, and the space each
    /// service uses.
    /// </summary>
    public static class UserSpaceManager
    {
        /// <summary>
        /// A query got new figures (raised on the querying thread; handlers marshal themselves).
        /// </summary>
        public static event Action<SpaceReturn> SpaceChanged;

        /// <summary>
        /// 查询用户空间，存入 ShareData.AllSpace/UsedSpace；updateServerSpace 时也更新
        /// ShareData.UserSpaceFromServer（空间不足提示按它判断）。Blocks until the answer;
        /// returns the figures, or null when the query failed (ShareData keeps the old ones).
        /// </summary>
        public static SpaceReturn QuerySpace(bool updateServerSpace)
        {
            if (!DataTimingCheck.QuerySpaceAsync(true, updateServerSpace).Result)
            {
                return null;
            }
            var space = new SpaceReturn { allSpace = ShareData.AllSpace, usedSpace = ShareData.UsedSpace };
            SpaceChanged?.Invoke(space);
            return space;
        }

        /// <summary>
        /// 各服务已用空间（云空间管理）: one item a service (its CloudSpaceType number is the
        /// serviceType of the answer), unsorted; null when the query failed.
        /// </summary>
        public static List<CloudSpaceItem> QuerySpaceItems()
        {
            if (!DataTimingCheck.CheckAllowHttpRequest() || !DataTimingCheck.ATCheckAndUpdate(DateTime.Now))
            {
                return null;
            }
            UserSpaceResponse response = PCInterfaceFactory.Instance.HttpRequest<UserSpaceResponse>(BusinessType.QUERYUSERSPACE, new UserSpaceRequest(), "POST");
            if (response == null || response.resultCode != 0 || response.userSpace == null)
            {
                LogHelper.WriteTraceLog("[UserSpaceManager] query service space failed: " + response?.resultDesc);
                return null;
            }
            return response.userSpace.Select(s => new CloudSpaceItem
            {
                Name = (CloudSpaceType)s.serviceType,
                Icon = (CloudSpaceType)s.serviceType,
                Size = long.Parse(s.serviceSpace),
                Number = s.serviceCNT.ToString()
            }).ToList();
        }
    }
}
