using belvitor.garrono.mobile.Shared.Components.Common.Controls;

namespace belvitor.garrono.mobile.Shared.Features.Common;

/// <summary>
/// Lets pages put items into the layout's ContextMenu. The items are kept here too, so a menu that
/// is set after a page added its items still shows them.
/// </summary>
public class ContextMenuBuilder
{
    private readonly List<ContextMenu.MenuItem> _menuItems = new();
    private ContextMenu? _contextMenu;

    /// <summary>
    /// Set by MainLayout's reference to its ContextMenu.
    /// </summary>
    public ContextMenu? ContextMenu
    {
        get => _contextMenu;
        set
        {
            if (ReferenceEquals(_contextMenu, value)) return;
            _contextMenu = value;
            _contextMenu?.AddMenuItems(_menuItems);
        }
    }

    public void AddMenuItem(string icon, string title, Action action)
    {
        _menuItems.Add(new ContextMenu.MenuItem { Icon = icon, Title = title, Action = action });
        _contextMenu?.AddMenuItem(icon, title, action);
    }

    public void ClearMenuItems()
    {
        _menuItems.Clear();
        _contextMenu?.ClearMenuItems();
    }
}
