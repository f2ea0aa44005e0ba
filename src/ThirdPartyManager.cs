/*
 * Reaches the phone's outside services for the rest of the game: rewarded video ads, in-app
 * purchases, event tracking, the floor leaderboard and the store review prompt. It lives on the
 * Intro scene's persistent object beside GameManager, and the first one alive stays the instance.
 */
using System;
using System.Globalization;
using UnityEngine;
using SA.Analytics.Google;

public enum RewardType { buff1, buff2, buff3, boss }
public enum TrackingEventType { Ascend, BuyBuff, BuyCoin, BuyHelmet, BuyTail, BuyPet }

public class ThirdPartyManager : MonoBehaviour
{
    static public ThirdPartyManager instance = null;

    const float BuffTime = 3600;        //버프 1시간 (보석 구매와 같음)
    const string LeaderboardFloor = "floor";

    private void Awake()
    {
        //Intro를 다시 불러와서 생긴 중복 오브젝트는 무시 (GameManager가 삭제)
        if (instance == null)
        {
            instance = this;
        }
    }

    //---------광고-----------------
    public void ShowVideoAds(RewardType type)
    {
        if (GameManager.Instance.skipAds)      //광고 건너뛰기 구매시 바로 보상
        {
            Reward(type);
            return;
        }
        // Only a finished ad reaches Reward. The callback's flag is the only thing checked, so an
        // ad stopped early gives nothing and just logs.
        VideoAd.Show((finished) =>
        {
            if (finished)
            {
                Reward(type);
            }
            else
            {
                Debug.Log("광고 중단 - 보상 없음");
            }
        });
    }

    private void Reward(RewardType type)
    {
        GameManager GM = GameManager.Instance;
        switch (type)
        {
            // Each buff is set to the full hour rather than added to what is left. Watching again
            // with 20 minutes remaining brings the buff back to 60 minutes, not 80.
            case RewardType.buff1:
                GM.buffTime_speed = BuffTime;
                break;
            case RewardType.buff2:
                GM.buffTime_Atk = BuffTime;
                break;
            case RewardType.buff3:
                GM.buffTime_Coin = BuffTime;
                break;
            // The boss reward is not granted here. It is only announced through RewardVideoDone,
            // and whatever listens for that event does the rest.
            case RewardType.boss:
                EventManager.TriggerEvent(MyEvent.RewardVideoDone);
                break;
        }
    }

    //---------결제-----------------
    public void BuyProduct(string productID)
    {
        Billing.Purchase(productID, (paid) =>
        {
            if (!paid)
            {
                Debug.Log("결제 실패: " + productID);
                return;
            }
            GameManager GM = GameManager.Instance;
            int gem;
            // For example, "gem_500" passes 500 to AddGem. Under NumberStyles.None the text after
            // the four-character prefix must be plain digits, so "gem_-5", "gem_ 5", "gem_" and a
            // number too big for int all fail the parse and end at the unknown-product log.
            if (productID.StartsWith("gem_", StringComparison.Ordinal)
                && int.TryParse(productID.Substring(4), NumberStyles.None, CultureInfo.InvariantCulture, out gem))
            {
                GM.AddGem(gem);
            }
            else if (productID == "vip")
            {
                GM.isVIP = true;
            }
            else if (productID == "skipads")
            {
                GM.skipAds = true;
            }
            else
            {
                Debug.Log("알 수 없는 상품: " + productID);
            }
            // Save runs after every paid purchase, even an unknown product. It never runs after a
            // failed one, because that case returns early.
            GM.Save();
        });
    }

    //---------트래킹-----------------
    public void SendEvent(TrackingEventType type, string value)
    {
        // The event's enum name, such as BuyPet, is sent beside the fixed "tracking" string, with
        // value passed on unchanged.
        Manager.Client.SendEventHit("tracking", type.ToString(), value);
    }

    //---------리더보드-----------------
    public void SubmitFloor()
    {
        // MaxFloor is sent under the same "floor" name that ShowLeaderboard opens, so the board
        // shown is the one written to.
        Leaderboard.Submit(LeaderboardFloor, GameManager.Instance.MaxFloor);
    }

    public void ShowLeaderboard()
    {
        Leaderboard.Show(LeaderboardFloor);
    }

    //---------리뷰-----------------
    public void AskReview()
    {
        MNPopup popup = new MNPopup("Review", "Enjoying the game? Would you rate it in the store?");
        popup.AddAction("No", () => {
            Debug.Log("review: no");
        });
        popup.AddAction("Yes", () => {
            // The Review component is looked up on this object only when Yes is tapped. Without
            // one, Yes does nothing beyond the popup's own handling.
            Review review = GetComponent<Review>();
            if (review != null)
            {
                review.openurl();
            }
        });
        popup.Show();
    }
}
