using Microsoft.Xna.Framework;

namespace ContractKillers.Navigation
{
}
