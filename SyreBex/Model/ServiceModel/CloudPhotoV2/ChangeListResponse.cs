/*
 * One page of incremental media changes: a list of MediaChange entries plus the cursor used to
 * page on.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 增量变更（GET /cloudPhoto/v1/changes?cursor=）的一页
    /// </summary>
    public class ChangeListResponse
    {
        public List<MediaChange> changes { get; set; }

        /// <summary>
        /// 下一页的游标，没有下一页时为空
        /// </summary>
        public string nextCursor { get; set; }
    }
}
