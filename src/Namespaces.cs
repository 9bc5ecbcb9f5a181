// Imported by HandCardModel, PlayerItemModel and PlayerListController; nothing of them is used.
namespace DefaultNamespace { internal class Unused { } }
namespace Assets.Scripts.Model.Request { internal class Unused { } }
