/*
 * Satellite menus keyed by a page name string: Init builds one and RemoveMenu drops it.
 */
namespace Procure
{
    public interface ISatelliteMenu
    {
        void Init(string pageName, SatelliteMenuDetails details);

        void RemoveMenu(string pageName);
    }
}
