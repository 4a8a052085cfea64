/*
 * Talks to the product service for lottery rewards. GetAllLotteryInfo queries the status of the
 * fixed item ids in one batch and caches the returned records. GetNextLottery reports completion
 * for cached items not yet received and marks each one received when the server grants a ticket.
 * Both requests go through the injected client and resolve asynchronously in callbacks, so the
 * cache reflects only server answers that have already arrived. GetNextLottery works only from
 * that cache and sends nothing while the cache is empty.
 */
using System;
using System.Collections.Generic;
using GameNetClient;
using HTTPModule;
using LitJson;

namespace GameTasks
{
    public class GameTaskNetHandler
    {
        /// <summary>
        /// These are the values of have_received and lottery_ticket: 0 means not received, and 1
        /// means received or granted.
        /// </summary>
        private const int RewardResult_NoGet = 0;
        private const int RewardResult_Get = 1;

        private INDGameClient _client;
        /// <summary>
        /// Holds the status records from the batch query. Only GetAllLotteryInfo adds entries, and
        /// only the report callbacks change them.
        /// </summary>
        private List<ProductItemInfo> _allLotteryInfos = new List<ProductItemInfo>();
        /// <summary>
        /// The fixed item ids sent in the single status query.
        /// </summary>
        private List<int> AllLotteryItems = new List<int>()
        {
            20001,
            20002,
            20003,
            20004,
            20005,
            20006
        };

        internal GameTaskNetHandler(INDGameClient client)
        {
            this._client = client;
        }

        private void GetBatchStatus(List<int> ids, Action<List<ProductItemInfo>> cb)
        {
            // The ids are copied into a new list, so later changes to the caller's list do not
            // alter the request.
            GetBatchStatusRequest req = new GetBatchStatusRequest()
            {
                app_items = new List<int>(ids),
            };

            _client.SendRequest(req, (GetBatchStatusResponse response) =>
            {
                // A null response or any HTTP code other than 200 gives the callback null. A 200
                // response passes its item list through as is.
                if (response == null)
                {
                    if (cb != null)
                    {
                        cb.Invoke(null);
                    }

                    return;
                }

                if (response.HttpCode == 200)
                {
                    if (cb != null)
                    {
                        cb.Invoke(response.items);
                        return;
                    }
                }
                else
                {
                    if (cb != null)
                    {
                        cb.Invoke(null);
                        return;
                    }
                }
            });
        }

        private void ReportComplete(int id, Action<bool> cb)
        {
            ReportCompleteRequest req = new ReportCompleteRequest()
            {
                app_id = id,
            };

            _client.SendRequest(req, (ReportCompleteResponse response) =>
            {
                if (response == null)
                {
                    if (cb != null)
                    {
                        cb.Invoke(false);
                    }

                    return;
                }

                // The result is true only for HTTP 200 with lottery_ticket equal to 1. A null
                // response, another code or another ticket value all give false.
                if (response.HttpCode == 200)
                {
                    if (response.lottery_ticket == RewardResult_Get)
                    {
                        if (cb != null)
                        {
                            cb.Invoke(true);
                            return;
                        }
                    }
                    else
                    {
                        if (cb != null)
                        {
                            cb.Invoke(false);
                            return;
                        }
                    }
                }
                else
                {
                    if (cb != null)
                    {
                        cb.Invoke(false);
                        return;
                    }
                }
            });
        }

        public void GetAllLotteryInfo()
        {
            // Results are appended to the cache. A null list from a failed query leaves the cache
            // unchanged.
            GetBatchStatus(AllLotteryItems, (List<ProductItemInfo> list) =>
            {
                if (list != null)
                {
                    this._allLotteryInfos.AddRange(list);
                }
            });
        }

        public void GetNextLottery(bool getAll,int lotteryCount)
        {
            // A count of zero or less sends nothing.
            if(lotteryCount <= 0)
            {
                return;
            }

            // In getAll mode, every cached item still marked not received is reported, regardless
            // of lotteryCount.
            if (getAll)
            {
                List<int> notReceivedItems = new List<int>();
                for (int i = 0; i < _allLotteryInfos.Count; i++)
                {
                    if (_allLotteryInfos[i].have_received == RewardResult_NoGet)
                    {
                        notReceivedItems.Add(_allLotteryInfos[i].app_id);
                    }
                }

                if (notReceivedItems.Count > 0)
                {
                    for(int index =0;index < notReceivedItems.Count; index++)
                    {
                        int id = notReceivedItems[index];
                        // id is a fresh local on each iteration, so each callback marks the item
                        // it reported.
                        ReportComplete(id, (result) =>
                        {
                            if (result)
                            {
                                for (int i = 0; i < _allLotteryInfos.Count; i++)
                                {
                                    if(_allLotteryInfos[i].app_id == id)
                                    {
                                        _allLotteryInfos[i].have_received = RewardResult_Get;
                                        break;
                                    }
                                }
                            }
                        });
                    }
                }
            }
            else
            {
                // Otherwise, only enough items are reported to bring the received total up to
                // lotteryCount.
                int receivedCount = 0;
                List<int> notReceivedItems = new List<int>();
                for (int i = 0; i < _allLotteryInfos.Count; i++)
                {
                    if (_allLotteryInfos[i].have_received == RewardResult_Get)
                    {
                        receivedCount += 1;
                    }
                    else
                    {
                        notReceivedItems.Add(_allLotteryInfos[i].app_id);
                    }
                }
                // For example, lotteryCount 3 with one cached item already received gives
                // needReport 2, so the first two unreceived ids are reported. If fewer unreceived
                // ids exist, all of them are reported.
                int needReport = lotteryCount - receivedCount;
                if(needReport <= 0)
                {
                    return;
                }

                for (int i = 0; i < notReceivedItems.Count && i < needReport; i++)
                {
                    int id = notReceivedItems[i];
                    ReportComplete(id, (result) =>
                    {
                        if (result)
                        {
                            for (int index = 0; index < _allLotteryInfos.Count; index++)
                            {
                                if (_allLotteryInfos[index].app_id == id)
                                {
                                    _allLotteryInfos[index].have_received = RewardResult_Get;
                                    break;
                                }
                            }
                        }
                    });
                }
            }
        }
    }
}
