/*
 * Implementers set up a satellite menu, react to ContextMenuItem picks, and remove it.
 */
namespace Procure
{
    public interface IHaveSatelliteMenu
    {
        void OnSetelliteMenuSelect(ContextMenuItem selectedItem);

        void InitSatelliteMenu();

        void RemoveSatelliteMenu();
    }
}
