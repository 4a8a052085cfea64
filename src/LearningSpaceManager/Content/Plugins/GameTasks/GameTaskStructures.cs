/*
 * Message types for the two product service calls used by GameTaskNetHandler: a completion report
 * that returns a ticket flag, and a batch status query that returns one ProductItemInfo per item.
 * Each request sets its route and method in its constructor and writes its fields under snake_case
 * JSON keys. The matching response uses the same route and reads its fields back by key, so these
 * key strings must match the server's JSON exactly.
 */
using System.Collections.Generic;
using GameNetClient;
using HTTPModule;
using LitJson;

namespace GameTasks
{
    //领取福袋（年终总结）
    public class ReportCompleteRequest : HttpMsgRequest
    {
        public int app_id;
        public ReportCompleteRequest()
        {
            this.route = "v0.1/api/product/product/actions/report_complete";
            this.method = HTTPMethods.Text;
        }
        public override void Serialize(JsonData json)
        {
            JsonHelper.WriteBaseType(json, "app_id", this.app_id);
        }
        public override void DeSerialize(JsonData json)
        {
            this.app_id = JsonHelper.ReadBaseType<int>(json, "app_id");
        }
    }

    //领取福袋(年终总结) HTTP 返回请求
    public class ReportCompleteResponse : HttpMsgResponse
    {
        
        public int app_id;
        /// <summary>
        /// Equals 1 when a ticket was granted for app_id. GameTaskNetHandler treats any other value
        /// as not granted.
        /// </summary>
        public int lottery_ticket;
        public ReportCompleteResponse()
        {
            this.route = "v0.1/api/product/product/actions/report_complete";
        }

        public override void Serialize(JsonData json)
        {
            JsonHelper.WriteBaseType(json, "app_id", this.app_id);
            JsonHelper.WriteBaseType(json, "lottery_ticket", this.lottery_ticket);
        }

        public override void DeSerialize(JsonData json)
        {
            this.app_id = JsonHelper.ReadBaseType<int>(json, "app_id");
            this.lottery_ticket = JsonHelper.ReadBaseType<int>(json, "lottery_ticket");
        }
    }


    //批量查询抽奖
    //获取商品批量状态（年终总结） HTTP 请求：
    public class GetBatchStatusRequest : HttpMsgRequest
    {
        /// <summary>
        /// Written as a JSON array under app_items. GameTaskNetHandler fills it with its fixed
        /// lottery item ids.
        /// </summary>
        public List<int> app_items;
        public GetBatchStatusRequest()
        {
            this.route = "v0.1/api/product/product/actions/get_batch_status";
            this.method = HTTPMethods.Text;
        }

        public override void Serialize(JsonData json)
        {
            JsonHelper.WriteArrayBaseType<int>(json, "app_items", this.app_items);
        }

        public override void DeSerialize(JsonData json)
        {
            this.app_items = JsonHelper.ReadArrayBaseType<int>(json, "app_items");
        }
    }

    //批量查询抽奖
    //获取商品批量状态（年终总结） HTTP 返回请求：
    public class GetBatchStatusResponse : HttpMsgResponse
    {
        /// <summary>
        /// Deserialized here, but GameTaskNetHandler reads only the items list.
        /// </summary>
        public int item_count;
        public List<ProductItemInfo> items;
        public GetBatchStatusResponse()
        {
            this.route = "v0.1/api/product/product/actions/get_batch_status";
        }

        public override void Serialize(JsonData json)
        {
            JsonHelper.WriteBaseType(json, "item_count", this.item_count);
            JsonHelper.WriteBaseType(json, "items", this.items);
        }

        public override void DeSerialize(JsonData json)
        {
            this.item_count = JsonHelper.ReadBaseType<int>(json, "item_count");
            this.items = JsonHelper.ReadArrayClass<ProductItemInfo>(json, "items");
        }
    }

    public class ProductItemInfo:MsgBaseResponse
    {
        public int app_id;
        public string app_name;

        /// <summary>
        /// Read and written here, but GameTaskNetHandler never consults it when choosing which
        /// items to report.
        /// </summary>
        public int complete_status;

        /// <summary>
        /// 0 means the reward has not been received and 1 means it has. After a successful report,
        /// GameTaskNetHandler sets it to 1 in its local cache.
        /// </summary>
        public int have_received;

        public override void DeSerialize(JsonData json)
        {
            this.app_id = JsonHelper.ReadBaseType<int>(json, "app_id");
            this.app_name = JsonHelper.ReadBaseType<string>(json, "app_name");
            this.complete_status = JsonHelper.ReadBaseType<int>(json, "complete_status");
            this.have_received = JsonHelper.ReadBaseType<int>(json, "have_received");
        }

        public override void Serialize(JsonData json)
        {
            JsonHelper.WriteBaseType(json, "app_id", this.app_id);
            JsonHelper.WriteBaseType(json, "app_name", this.app_name);
            JsonHelper.WriteBaseType(json, "complete_status", this.complete_status);
            JsonHelper.WriteBaseType(json, "have_received", this.have_received);
        }
    }
}
