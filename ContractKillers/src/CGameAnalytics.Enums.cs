public partial class CGameAnalytics
{
   #region EChallengeCompleteState enum

   /// <summary>
   /// NO_MODE comes first, so it has the value 0, which is the enum's default.
   /// </summary>
   public enum EAppMode
   {
       NO_MODE,
       HOME,
       CITYMAP,
       SHOP,
       GAMEPLAY
   }

   // friends count when challenge was complete
   public enum EChallengeCompleteState
   {
       /// <summary>
       /// The explicit values start at 1, so the default value 0 is not a member of this enum.
       /// </summary>
       SOLO_COMPLETE_CHALLENGE        = 1,
       FIRST_FRIEND_COMPLETE_CHALLENGE = 2,
       SECOND_FRIEND_COMPLETE_CHALLENGE = 3
   }

   #endregion

   #region ETutorialEvent enum

   //list of events we have to submit for the tutorial analytic
   public enum ETutorialEvent 
   {
       /// <summary>
       /// The values are implicit, 0 through 9, in declaration order. Inserting or reordering
       /// members shifts every later value.
       /// </summary>
       TUTORIAL_EVENT_COMPLETE_FIRST_MISSION,
       TUTORIAL_EVENT_COMPLETE_AMMO_PURCHASE,
       TUTORIAL_EVENT_SELECT_STORY_MISSION,
       TUTORIAL_EVENT_COMPLETE_SECOND_MISSION,
       TUTORIAL_EVENT_COMPLETE_WEAPON_PURCHASE,
       TUTORIAL_EVENT_SELECT_SAFEHOUSE,
       TUTORIAL_EVENT_COMPLETE_EQUIPMENT_ASSIGNMENT,
       TUTORIAL_EVENT_SELECT_INSTANT_INFORMANT,
       TUTORIAL_EVENT_NETWORK_LOGIN,
       TUTORIAL_EVENT_COMPLETE_TUTORIAL
   };


   #endregion


   #region ECurrencyType

   public enum ECurrencyType
   {
        CASH,
        CREDITS,
        IAP_CURRENCY
   }

   #endregion

   #region EShopEnterFrom enum
   // the place where char press the 'shop' button
   public enum EShopEnterFrom
   {
       /// <summary>
       /// The values are implicit, 0 through 3, in declaration order.
       /// </summary>
       FROM_MISSION_END,
       FROM_CITY_MAP,
       FROM_SAFEHOUSE,
       FROM_POPUP
   }
   #endregion
}
