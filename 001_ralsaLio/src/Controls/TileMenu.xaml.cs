/*
 * A horizontal tile menu for Xamarin.Forms with a search tile, a text item tile, a root warehouses
 * tile and a row of warehouse tiles built in code. Setting Warehouses fills WarehouseColors,
 * giving each top parent warehouse a palette that its descendants share. Setting MenuWarehouses,
 * or a positive TileFinalWidth, rebuilds the warehouse row from that dictionary and from
 * WarehouseTileCommand. Setting SelectedWarehouse or TilesType moves the shadow highlight and
 * updates TileColor. CreateWarehouseTiles reads WarehouseColors directly, so Warehouses must be
 * set before MenuWarehouses or TileFinalWidth trigger a rebuild.
 */
using Prism.Commands;
using ralsaLio.Constants;
using ralsaLio.Effects;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TileMenu
    {
        #region ctor

        /// <summary>
        /// Builds the XAML tree first, because every named element used below, such as
        /// SearchTileLabel and RootWarehousesTileInner, exists only after InitializeComponent.
        /// </summary>
        public TileMenu()
        {
            InitializeComponent();

            SearchTileLabel.Text = Strings.SearchResults.ToUpper();
            RootWarehousesTileInner.BackgroundColor = UIConstants.Colors.HomeTileGreyColor;

            // Aby se fonty nezmenšily se vsemi Xamarin.Forms
            SearchTileLabel.Effects.Add(Effect.Resolve(NotScaledFontSizeEffect.EffectId));
            RootWarehousesTileInner.Effects.Add(Effect.Resolve(NotScaledFontSizeEffect.EffectId));
        }

        #endregion ctor

        #region bound properties

        /// <summary>
        /// Resolved from the container on first access and cached in parentChildRelationService, so
        /// every later call reuses the same instance.
        /// </summary>
        public IParentChildRelationService ParentChildRelationService
        {
            get => parentChildRelationService ?? (parentChildRelationService = ContainerProvider.Resolve<IParentChildRelationService>());
        }

        /// <summary>
        /// Maps a warehouse Id to its palette; OnWarehousesPropertyChanged replaces it with a new
        /// dictionary each time Warehouses changes, and both tile building and selection fall back
        /// to NoWarehouseTileColor for Ids not in it.
        /// </summary>
        public Dictionary<Guid, TileColorPalette> WarehouseColors { get; set; }

        /// <summary>
        /// Declared as IEnumerable, but the change callback uses an as-cast to List, so only List
        /// values update the colors and any other value leaves WarehouseColors unchanged.
        /// </summary>
        public static readonly BindableProperty WarehousesProperty = BindableProperty.Create(
            nameof(Warehouses),
            typeof(IEnumerable<IWarehouse>),
            typeof(TileMenu),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnWarehousesPropertyChanged);

        public List<IWarehouse> Warehouses
        {
            get => (List<IWarehouse>)GetValue(WarehousesProperty);
            set => SetValue(WarehousesProperty, value);
        }

        /// <summary>
        /// Order matters: CreateWarehouseTiles places tile i in column i and compares neighbours'
        /// ParentId for separators, and the selection callback finds the highlighted tile by the
        /// same index.
        /// </summary>
        public static readonly BindableProperty MenuWarehousesProperty = BindableProperty.Create(
            nameof(MenuWarehouses),
            typeof(IEnumerable<IWarehouse>),
            typeof(TileMenu),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnMenuWarehousesPropertyChanged);

        public List<IWarehouse> MenuWarehouses
        {
            get => (List<IWarehouse>)GetValue(MenuWarehousesProperty);
            set => SetValue(MenuWarehousesProperty, value);
        }

        /// <summary>
        /// Changing this drives both the shadow highlight on the matching warehouse tile and the
        /// TileColor value.
        /// </summary>
        public static readonly BindableProperty SelectedWarehouseProperty = BindableProperty.Create(
            nameof(SelectedWarehouse),
            typeof(IWarehouse),
            typeof(TileMenu),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnSelectedWarehousePropertyChanged);

        public IWarehouse SelectedWarehouse
        {
            get => (IWarehouse)GetValue(SelectedWarehouseProperty);
            set => SetValue(SelectedWarehouseProperty, value);
        }

        /// <summary>
        /// Registered as bool? with no default, so its initial value is null; the callback returns
        /// early on null and leaves the XAML visibility as it is.
        /// </summary>
        public static readonly BindableProperty IsSearchTileVisibleProperty = BindableProperty.Create(
            nameof(IsSearchTileVisible),
            typeof(bool?),
            typeof(TileMenu),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnIsSearchTileVisiblePropertyChanged);

        public bool IsSearchTileVisible
        {
            get => (bool)GetValue(IsSearchTileVisibleProperty);
            set => SetValue(IsSearchTileVisibleProperty, value);
        }

        /// <summary>
        /// Nullable with no default value; the callback ignores null, so the search shadow and
        /// search color only react once an actual TilesType is assigned.
        /// </summary>
        public static readonly BindableProperty TilesTypeProperty = BindableProperty.Create(
            nameof(TilesType),
            typeof(TilesType?),
            typeof(TileMenu),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnTilesTypePropertyChanged);

        public TilesType TilesType
        {
            get => (TilesType)GetValue(TilesTypeProperty);
            set => SetValue(TilesTypeProperty, value);
        }

        /// <summary>
        /// The change callback does not run for the default value, so the tile keeps its XAML
        /// visibility until a different value is bound.
        /// </summary>
        public static readonly BindableProperty IsRootWarehouseTileVisibleProperty = BindableProperty.Create(
            nameof(IsRootWarehouseTileVisible),
            typeof(bool),
            typeof(TileMenu),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnIsRootWarehouseTileVisiblePropertyChanged);

        public bool IsRootWarehouseTileVisible
        {
            get => (bool)GetValue(IsRootWarehouseTileVisibleProperty);
            set => SetValue(IsRootWarehouseTileVisibleProperty, value);
        }

        /// <summary>
        /// Default is true; as with other defaults, the callback runs only when a value different
        /// from this one is set.
        /// </summary>
        public static readonly BindableProperty IsTextItemTileVisibleProperty = BindableProperty.Create(
            nameof(IsTextItemTileVisible),
            typeof(bool),
            typeof(TileMenu),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnIsTextItemTileVisiblePropertyChanged);

        public bool IsTextItemTileVisible
        {
            get => (bool)GetValue(IsTextItemTileVisibleProperty);
            set => SetValue(IsTextItemTileVisibleProperty, value);
        }

        /// <summary>
        /// Nullable like IsSearchTileVisible; a null value leaves the existing effects untouched.
        /// </summary>
        public static readonly BindableProperty HasTextItemTileShadowProperty = BindableProperty.Create(
            nameof(HasTextItemTileShadow),
            typeof(bool?),
            typeof(TileMenu),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnHasTextItemTileShadowPropertyChanged);

        public bool HasTextItemTileShadow
        {
            get => (bool)GetValue(HasTextItemTileShadowProperty);
            set => SetValue(HasTextItemTileShadowProperty, value);
        }

        /// <summary>
        /// Each new value is attached to the search tile through AddShortPressEffect with a null
        /// command parameter.
        /// </summary>
        public static readonly BindableProperty SearchTileCommandProperty = BindableProperty.Create(
            nameof(SearchTileCommand),
            typeof(DelegateCommand),
            typeof(TileMenu),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnSearchTileCommandPropertyChanged);

        public DelegateCommand SearchTileCommand
        {
            get => (DelegateCommand)GetValue(SearchTileCommandProperty);
            set => SetValue(SearchTileCommandProperty, value);
        }

        public static readonly BindableProperty RootWarehousesTileCommandProperty = BindableProperty.Create(
            nameof(RootWarehousesTileCommand),
            typeof(DelegateCommand),
            typeof(TileMenu),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnRootWarehousesTileCommandPropertyChanged);

        public DelegateCommand RootWarehousesTileCommand
        {
            get => (DelegateCommand)GetValue(RootWarehousesTileCommandProperty);
            set => SetValue(RootWarehousesTileCommandProperty, value);
        }

        public static readonly BindableProperty TextItemTileCommandProperty = BindableProperty.Create(
            nameof(TextItemTileCommand),
            typeof(DelegateCommand),
            typeof(TileMenu),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnTextItemTileCommandPropertyChanged);

        public DelegateCommand TextItemTileCommand
        {
            get => (DelegateCommand)GetValue(TextItemTileCommandProperty);
            set => SetValue(TextItemTileCommandProperty, value);
        }

        /// <summary>
        /// Has no change callback; CreateWarehouseTiles reads it while building each tile, so a new
        /// command takes effect only on the next rebuild.
        /// </summary>
        public static readonly BindableProperty WarehouseTileCommandProperty = BindableProperty.Create(
            nameof(WarehouseTileCommand),
            typeof(DelegateCommand<IWarehouse>),
            typeof(TileMenu),
            defaultBindingMode: BindingMode.TwoWay);

        public DelegateCommand<IWarehouse> WarehouseTileCommand
        {
            get => (DelegateCommand<IWarehouse>)GetValue(WarehouseTileCommandProperty);
            set => SetValue(WarehouseTileCommandProperty, value);
        }

        /// <summary>
        /// Starts at 0 and only positive values trigger ResizeTiles; it also sets tile column
        /// widths, the first row height and FinalFontSize.
        /// </summary>
        public static readonly BindableProperty TileFinalWidthProperty = BindableProperty.Create(
            nameof(TileFinalWidth),
            typeof(int),
            typeof(TileMenu),
            defaultValue: 0,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnTileFinalWidthPropertyChanged);

        public int TileFinalWidth
        {
            get => (int)GetValue(TileFinalWidthProperty);
            set => SetValue(TileFinalWidthProperty, value);
        }

        /// <summary>
        /// Fallback palette used when nothing is selected or a warehouse Id has no entry in
        /// WarehouseColors.
        /// </summary>
        private static readonly TileColorPalette NoWarehouseTileColor = TileColorPaletteHelper.NoWarehouse;

        // Barva skupiny skladů nebo vyhledávání
        private static readonly TileColorPalette SearchTileColor = TileColorPaletteHelper.Search;

        /// <summary>
        /// Has no change callback; it is written by the selection and TilesType callbacks and read
        /// by bindings elsewhere.
        /// </summary>
        public static readonly BindableProperty TileColorProperty = BindableProperty.Create(
            nameof(TileColor),
            typeof(TileColorPalette),
            typeof(TileMenu),
            defaultValue: NoWarehouseTileColor,
            defaultBindingMode: BindingMode.TwoWay);

        public TileColorPalette TileColor
        {
            get => (TileColorPalette)GetValue(TileColorProperty);
            set
            {
                // A TargetInvocationException raised by SetValue is logged and swallowed, so
                // TileColor keeps its previous value instead of crashing the callback that set it.
                try
                {
                    SetValue(TileColorProperty, value);
                }
                catch (System.Reflection.TargetInvocationException ex)
                {
                    ExceptionService.LogException(new Exception(@"Chyba v XF 4.5. Předpokládaná oprava v 4.6.", ex));
                }
            }
        }

        /// <summary>
        /// OnWarehousesPropertyChanged reads this both to drop this warehouse from the color
        /// computation and as the reference Id, so it must be set before Warehouses; later changes
        /// only swap the home icon and label.
        /// </summary>
        public static readonly BindableProperty SingleRootWarehouseWithoutStockItemsProperty = BindableProperty.Create(
            nameof(SingleRootWarehouseWithoutStockItems),
            typeof(IWarehouse),
            typeof(TileMenu),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnSingleRootWarehouseWithoutStockItemsPropertyChanged);

        public IWarehouse SingleRootWarehouseWithoutStockItems
        {
            get => (IWarehouse)GetValue(SingleRootWarehouseWithoutStockItemsProperty);
            set => SetValue(SingleRootWarehouseWithoutStockItemsProperty, value);
        }

        #endregion bound properties

        #region constants

        /// <summary>
        /// Extra width after the last tile of a group of siblings; it holds the chevron separator
        /// when the next tile has a different ParentId.
        /// </summary>
        private const int CategoryLevelRightSpacing = 20;
        private const int TileMaxWidth = 100;

        /// <summary>
        /// ClassId tag used to find, replace and read the generated warehouse grid among
        /// TileMenuGrid's children.
        /// </summary>
        private const string WarehouseTiles = "warehouseTiles";

        /// <summary>
        /// Base font size at a tile width of 100, differing between iOS and other platforms.
        /// </summary>
        private double DefaultFontSize
        {
            get => Device.RuntimePlatform == Device.iOS ? 13 : 14;
        }
        /// <summary>
        /// Scales linearly with TileFinalWidth against 100: width 80 gives 0.8 * 14 = 11.2 on
        /// Android and 0.8 * 13 = 10.4 on iOS; width 0 gives 0.
        /// </summary>
        private double FinalFontSize
        {
            get => (TileFinalWidth / 100d) * DefaultFontSize;
        }

        #endregion constants

        #region fields

        /// <summary>
        /// Palette rotation queue; it is refilled from TileColorPaletteHelper on each Warehouses
        /// change, so the assignment always starts from the same first palette.
        /// </summary>
        List<TileColorPalette> colors;
        IParentChildRelationService parentChildRelationService;

        #endregion fields

        #region methods

        #region bindable callbacks

        /// <summary>
        /// Rebuilds WarehouseColors by giving each top parent the next palette and copying that
        /// palette to every child mapped to it.
        /// </summary>
        static void OnWarehousesPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var menuTiles = (TileMenu)bindable;
            var newWarehouses = newvalue as List<IWarehouse>;

            if (newWarehouses == null) { return; }

            if (menuTiles.SingleRootWarehouseWithoutStockItems != null)
            {
                // The single root warehouse gets no palette of its own; it is removed before the
                // parent and child lookups run.
                newWarehouses = newWarehouses.Where(i => i.Id != menuTiles.SingleRootWarehouseWithoutStockItems.Id)
                                     .ToList();
            }

            var refId = menuTiles.SingleRootWarehouseWithoutStockItems?.Id;

            // Top parents, children and the child-to-top-parent map are all computed relative to
            // refId, which is null when there is no single root warehouse.
            var topParents = menuTiles.ParentChildRelationService.GetTopParents(newWarehouses, refId);

            var childs = menuTiles.ParentChildRelationService.GetChilds(newWarehouses, refId);

            var childIdsToParentsIds = menuTiles.ParentChildRelationService.GetEntityIdToTopParentIdDictionary(childs, topParents);

            menuTiles.WarehouseColors = new Dictionary<Guid, TileColorPalette>();
            menuTiles.colors = TileColorPaletteHelper.GetColorPalettes();
            // Round robin: take the first palette, assign it, then move it to the end; with
            // palettes A, B, C and four top parents the colors are A, B, C, A.
            foreach (var parent in topParents)
            {
                var color = menuTiles.colors.First();
                menuTiles.WarehouseColors.Add(parent.Id, color);
                menuTiles.colors.Remove(color);
                menuTiles.colors.Add(color);
            }

            // A child gets a color only if its top parent received one; otherwise it has no entry
            // and renders with NoWarehouseTileColor.
            foreach (var childIdToParentId in childIdsToParentsIds)
            {
                if (menuTiles.WarehouseColors.TryGetValue(childIdToParentId.Value, out TileColorPalette parentColor))
                {
                    menuTiles.WarehouseColors.Add(childIdToParentId.Key, parentColor);
                }
            }
        }

        /// <summary>
        /// Any new MenuWarehouses value, including null, triggers a rebuild attempt; for null
        /// CreateWarehouseTiles returns before touching the existing grid.
        /// </summary>
        static void OnMenuWarehousesPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var menuTiles = (TileMenu)bindable;
            menuTiles.CreateWarehouseTiles();
        }

        /// <summary>
        /// Highlights the tile whose position matches the selected warehouse in MenuWarehouses and
        /// sets TileColor to that warehouse's palette.
        /// </summary>
        static void OnSelectedWarehousePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var menuTiles = (TileMenu)bindable;
            var selectedWarehouse = newvalue as IWarehouse;
            if (menuTiles.MenuWarehouses != null)
            {
                int previousIndex = -1;

                if (selectedWarehouse != null)
                {
                    // Matching by Id gives the tile index; a null selection or an Id not in
                    // MenuWarehouses leaves -1, so every tile loses its shadow.
                    previousIndex = menuTiles.MenuWarehouses
                                      .Select(mw => mw.Id)
                                      .ToList()
                                      .IndexOf(selectedWarehouse.Id);
                }

                // Finds the grid produced by CreateWarehouseTiles, which removes its previous copy
                // before adding a new one, so at most one carries this ClassId.
                var warehousesTiles = (Grid)menuTiles.TileMenuGrid.Children.SingleOrDefault(g => g.ClassId == WarehouseTiles);
                if (warehousesTiles != null)
                {
                    // Child i of the generated grid was built from MenuWarehouses[i], and its
                    // first child is the colored ContentView tile, so positions line up with
                    // previousIndex.
                    for (int i = 0; i < warehousesTiles.Children.Count; i++)
                    {
                        var innerLayout = warehousesTiles.Children[i] as Grid;
                        var tile = innerLayout?.Children.FirstOrDefault() as ContentView;

                        if (tile != null)
                        {
                            if (i == previousIndex)
                            {
                                tile.Effects.Add(new ShadowEffect());
                            }
                            else
                            {
                                tile.Effects.RemoveWhere(effect => effect is ShadowEffect);
                            }
                        }
                    }
                }
            }

            if (selectedWarehouse != null)
            {
                // Uses the selected warehouse's palette, or the fallback when it is absent from
                // WarehouseColors.
                var color = menuTiles.WarehouseColors.ContainsKey(selectedWarehouse.Id) ? menuTiles.WarehouseColors[selectedWarehouse.Id] : NoWarehouseTileColor;
                menuTiles.TileColor = color;
            }
            else
            {
                menuTiles.TileColor = NoWarehouseTileColor;
            }
        }

        /// <summary>
        /// A null value comes from the unset default and is ignored.
        /// </summary>
        static void OnIsSearchTileVisiblePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (newvalue == null) { return; }

            var menuTiles = (TileMenu)bindable;
            menuTiles.SearchTile.IsVisible = (bool)newvalue;
        }

        static void OnTilesTypePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (newvalue == null) { return; }

            var menuTiles = (TileMenu)bindable;
            var newTilesType = (TilesType)newvalue;
            // In search mode the search tile gets the shadow and the search palette; otherwise the
            // shadow is removed and the color is reset only when no warehouse is selected, so a
            // selected warehouse keeps its own color.
            if (newTilesType == TilesType.Search)
            {
                menuTiles.SearchTile.Effects.Add(new ShadowEffect());
                menuTiles.TileColor = SearchTileColor;
            }
            else
            {
                menuTiles.SearchTile.Effects.RemoveWhere(effect => effect is ShadowEffect);
                if (menuTiles.SelectedWarehouse == null)
                {
                    menuTiles.TileColor = NoWarehouseTileColor;
                }
            }
        }

        /// <summary>
        /// The value is cast directly; this property is registered as a non-nullable bool with a
        /// default.
        /// </summary>
        static void OnIsTextItemTileVisiblePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var menuTiles = (TileMenu)bindable;
            menuTiles.TextItemTile.IsVisible = (bool)newvalue;
        }

        static void OnIsRootWarehouseTileVisiblePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var menuTiles = (TileMenu)bindable;
            menuTiles.RootWarehousesTile.IsVisible = (bool)newvalue;
        }

        static void OnHasTextItemTileShadowPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (newvalue == null) { return; }

            var menuTiles = (TileMenu)bindable;
            if ((bool)newvalue)
            {
                menuTiles.TextItemTile.Effects.Add(new ShadowEffect());
            }
            else
            {
                menuTiles.TextItemTile.Effects.RemoveWhere(effect => effect is ShadowEffect);
            }
        }

        /// <summary>
        /// The new command, possibly null, is attached with a null command parameter.
        /// </summary>
        static void OnSearchTileCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var menuTiles = (TileMenu)bindable;
            var newCommand = (DelegateCommand)newvalue;
            menuTiles.SearchTile.AddShortPressEffect(newCommand, null);
        }

        static void OnRootWarehousesTileCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var menuTiles = (TileMenu)bindable;
            var newCommand = (DelegateCommand)newvalue;
            menuTiles.RootWarehousesTileInner.AddShortPressEffect(newCommand, null);
        }

        static void OnTextItemTileCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var menuTiles = (TileMenu)bindable;
            var newCommand = (DelegateCommand)newvalue;
            menuTiles.TextItemTile.AddShortPressEffect(newCommand, null);
        }

        /// <summary>
        /// Zero or negative widths are ignored, so tiles stay as they are until a usable width
        /// arrives.
        /// </summary>
        static void OnTileFinalWidthPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var menuTiles = (TileMenu)bindable;
            var newValue = (int)newvalue;

            if (newValue > 0)
            {
                menuTiles.ResizeTiles();
            }
        }

        /// <summary>
        /// A single root warehouse replaces the home icon with its TileName; clearing it restores
        /// the icon and hides the label.
        /// </summary>
        static void OnSingleRootWarehouseWithoutStockItemsPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var menuTiles = (TileMenu)bindable;
            var warehouse = newvalue as IWarehouse;

            if (warehouse != null)
            {
                menuTiles.ImageHomeIcon.IsVisible = false;
                menuTiles.SingleRootWarehouseLabel.IsVisible = true;
                menuTiles.SingleRootWarehouseLabel.Text = warehouse.TileName;
            }
            else
            {
                menuTiles.ImageHomeIcon.IsVisible = true;
                menuTiles.SingleRootWarehouseLabel.IsVisible = false;
            }
        }

        #endregion bindable callbacks

        /// <summary>
        /// Builds a fresh grid of warehouse tiles in column 2 of TileMenuGrid, with one column per
        /// entry of MenuWarehouses, then swaps it in for any earlier grid.
        /// </summary>
        private void CreateWarehouseTiles()
        {
            int absoluteIndex = 0;

            var warehouseTiles = new Grid { ClassId = WarehouseTiles, ColumnSpacing = 3 };
            warehouseTiles.SetValue(Grid.ColumnProperty, 2);

            // Returns before the old grid is removed, so a null MenuWarehouses leaves the
            // previously built tiles on screen.
            if (MenuWarehouses == null) { return; }

            for (int i = 0; i < MenuWarehouses.Count; i++)
            {
                int rightSpacing = 0;
                // The last tile never gets spacing; ParentIds [P, P, Q] give spacings 0, 20, 0, so
                // the columns are W, W + 20 and W wide.
                if (i < MenuWarehouses.Count - 1)
                {
                    if (MenuWarehouses[i].ParentId != MenuWarehouses[i + 1].ParentId)
                    {
                        rightSpacing = CategoryLevelRightSpacing;
                    }
                }

                // The column is the tile width plus any separator space; when TileFinalWidth is 0,
                // columns without a separator have zero width until a resize.
                warehouseTiles.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new GridLength(TileFinalWidth + rightSpacing) });

                // absoluteIndex stays 0, so inner grid i is placed in column i of the outer grid.
                var warehouseTile = GetInnerWarehouseGrid(rightSpacing, i + absoluteIndex);

                var color = WarehouseColors.ContainsKey(MenuWarehouses[i].Id) ? WarehouseColors[MenuWarehouses[i].Id] : NoWarehouseTileColor;

                var tile = new ContentView
                {
                    BackgroundColor = color.MenuBackground,
                    Padding = new Thickness(5)
                };
                tile.SetValue(Grid.ColumnProperty, 0);
                // The warehouse itself is the command parameter, and the tap color is the tile
                // background shifted by 0.1 luminosity.
                tile.AddShortPressEffect(WarehouseTileCommand, MenuWarehouses[i]);
                tile.AddTapColorEffect(color.MenuBackground.ChangeLuminosity(0.1));

                var warehouseTileLabel = new Label
                {
                    Text = MenuWarehouses[i].TileName.ToUpper(),
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = FinalFontSize,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Aby se fonty nezmenšily se vsemi Xamarin.Forms
                warehouseTileLabel.Effects.Add(Effect.Resolve(NotScaledFontSizeEffect.EffectId));

                tile.Content = warehouseTileLabel;

                warehouseTile.Children.Add(tile);

                // The separator takes column 1 of the inner grid, which GetInnerWarehouseGrid
                // sized to rightSpacing only in this same case.
                if (rightSpacing > 0)
                {
                    warehouseTile.Children.Add(GetWarehouseLevelSeparator());
                }

                warehouseTiles.Children.Add(warehouseTile);
            }

            // Removes the previous generated grid so rebuilding does not stack duplicate rows.
            var child = TileMenuGrid.Children.SingleOrDefault(i => i.ClassId == WarehouseTiles);
            if (child != null)
            {
                TileMenuGrid.Children.Remove(child);
            }

            // The first row's height equals the tile width, so the tile height follows
            // TileFinalWidth.
            TileMenuGrid.RowDefinitions[0].Height = new GridLength(TileFinalWidth);
            TileMenuGrid.Children.Add(warehouseTiles);
        }

        /// <summary>
        /// Chevron placed in column 1 of an inner grid to mark where one parent's group of tiles
        /// ends.
        /// </summary>
        ContentView GetWarehouseLevelSeparator()
        {
            var separator = new ContentView
            {
                WidthRequest = 20,
                Margin = new Thickness(0, 0, 2, 0)
            };
            separator.SetValue(Grid.ColumnProperty, 1);

            var innerImage = new Image
            {
                Source = ImageSource.FromFile(ImageConstants.ChevronRight),
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = UIConstants.Sizes.IcoSize
            };
            separator.Content = innerImage;

            return separator;
        }

        /// <summary>
        /// With spacing, the inner grid has a star column for the tile and a fixed column for the
        /// separator; without it, no definitions are added and the tile fills the single implicit
        /// column.
        /// </summary>
        Grid GetInnerWarehouseGrid(int rightSpacing, int columnProp)
        {
            var innerLayout = new Grid { ColumnSpacing = 0 };

            if (rightSpacing > 0)
            {
                innerLayout.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Star });
                innerLayout.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new GridLength(rightSpacing) });
            }

            innerLayout.SetValue(Grid.ColumnProperty, columnProp);

            return innerLayout;
        }

        /// <summary>
        /// Applies TileFinalWidth to the fixed tiles and their label fonts, then rebuilds the
        /// warehouse row so the generated tiles use the new width and font size.
        /// </summary>
        void ResizeTiles()
        {
            // Clears every effect on both labels, then re-adds only the not-scaled-font effect
            // after the new font size is set.
            SearchTileLabel.Effects.Clear();
            SingleRootWarehouseLabel.Effects.Clear();

            SearchTileLabel.FontSize = FinalFontSize;
            SingleRootWarehouseLabel.FontSize = FinalFontSize;

            SearchTileLabel.Effects.Add(Effect.Resolve(NotScaledFontSizeEffect.EffectId));
            SingleRootWarehouseLabel.Effects.Add(Effect.Resolve(NotScaledFontSizeEffect.EffectId));

            // The inner root tile is sized rather than RootWarehousesTile itself, matching the
            // element that carries its command and background.
            SearchTile.WidthRequest = TileFinalWidth;
            TextItemTile.WidthRequest = TileFinalWidth;
            RootWarehousesTileInner.WidthRequest = TileFinalWidth;

            CreateWarehouseTiles();
        }

        #endregion methods
    }
}
