/*
 * Shows the CausaleMagazzino records from api/CausaliMagazzino in a filterable, sortable, paged
 * Syncfusion grid, with buttons to add or remove records and a double-click to edit one.
 * OnInitializedAsync first puts a bearer header on the injected HttpClient and then fills
 * Array_CausaliMagazzino. While that list is null the page shows a spinner, and after that it
 * shows the grid. Add and edit navigate to an addeditCausaleMagazzino route. Removal reads the
 * checked rows into SelectedRows, asks for confirmation in a modal dialog and deletes each row by
 * Codice. Failures are gathered in MsgError and shown in a second modal dialog, while full success
 * reloads the list.
 */
#pragma warning disable 1591

namespace SolmeRo.Components.Pages.Reserved.TabelleForms.CausaliMagazzino
{
    using global::Microsoft.AspNetCore.Components;
    #nullable restore
    using System.Net.Http;

    #nullable disable
    #nullable restore
    using System.Net.Http.Json;

    #nullable disable
    #nullable restore
    using Microsoft.AspNetCore.Components.Forms;

    #nullable disable
    #nullable restore
    using Microsoft.AspNetCore.Components.Routing;

    #nullable disable
    #nullable restore
    using Microsoft.AspNetCore.Components.Web;

    #nullable disable
    #nullable restore
    using static Microsoft.AspNetCore.Components.Web.RenderMode;

    #nullable disable
    #nullable restore
    using Microsoft.AspNetCore.Components.Web.Virtualization;

    #nullable disable
    #nullable restore
    using Microsoft.JSInterop;

    #nullable disable
    #nullable restore
    using SolmeRo;

    #nullable disable
    #nullable restore
    using SolmeRo.Components;

    #nullable disable
    #nullable restore
    using Models;

    #nullable disable
    #nullable restore

    #nullable disable
    #nullable restore
    using System.Net.Http.Headers;

    #nullable disable
    #nullable restore
    using SolmeRo.Components.Layout;

    #nullable disable
    #nullable restore
    using Syncfusion.Blazor.Grids;

    #nullable disable
    #nullable restore
    using Syncfusion.Blazor.Spinner;

    #nullable disable
    /// <summary>
    /// The page answers at /causalimagazzino and is drawn inside TabelleLayout, so the layout's
    /// markup wraps everything this class renders.
    /// </summary>
    [global::Microsoft.AspNetCore.Components.RouteAttribute("/causalimagazzino")]
    [global::Microsoft.AspNetCore.Components.LayoutAttribute(typeof(TabelleLayout))]
    public class CausaliMagazzinoPage : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        /// <summary>
        /// Describes the whole page as a tree of frames. Each frame's integer sequence number must
        /// stay fixed for that position, because Blazor compares frames by sequence number when it
        /// diffs one render against the next. The two dialogs are emitted outside the loading
        /// branch, so they exist even while the spinner is showing.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Sets the document title through the PageTitle component, whatever branch below is
            // taken.
            __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(2, "Lista Causali Magazzino");
            }
            ));
            __builder.CloseComponent();
#nullable restore
// A null list means the initial GET has not finished yet. OnInitializedAsync always replaces it
// with a list, empty on failure, so the spinner branch cannot stay up once loading ends.
if (Array_CausaliMagazzino == null)
{

#nullable disable
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "row");
            __builder.AddAttribute(5, "style", "height:500px");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "col-sm");
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", "spin-row");
            // An 80-pixel, always-visible spinner with a waiting label, inside a 500px-high row so
            // the page keeps some height while loading.
            __builder.OpenComponent<global::Syncfusion.Blazor.Spinner.SfSpinner>(10);
            __builder.AddComponentParameter(11, "Size", "80");
            __builder.AddComponentParameter(12, "Label", "Lettura dati in corso... Attendere");
            __builder.AddComponentParameter(13, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Syncfusion.Blazor.Spinner.SpinnerType>(global::Syncfusion.Blazor.Spinner.SpinnerType.CircularDotsClockWise));
            __builder.AddComponentParameter(14, "Visible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
#nullable restore
}
else
{

#nullable disable
            __builder.OpenElement(15, "div");
            __builder.AddAttribute(16, "class", "container-fluid");
            // Static heading row, emitted as one block of raw markup because it never changes
            // between renders.
            __builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1> Lista Causali Magazzino </h1></div></div>\r\n\r\n\r\n\r\n        ");
            __builder.OpenElement(18, "div");
            __builder.AddAttribute(19, "class", "row");
            __builder.OpenElement(20, "div");
            __builder.AddAttribute(21, "class", "col-xs-2 col-sm-2 col-lg-2 col-md-2");
            // The add button sends its click to onAddClick, which opens the edit route in NEW
            // mode.
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfButton>(22);
            __builder.AddComponentParameter(23, "title", "Aggiungi");
            __builder.AddComponentParameter(24, "IconCss", "fa fa-add");
            __builder.AddComponentParameter(25, "CssClass", "e-small e-round mb-2");
            __builder.AddComponentParameter(26, "IsPrimary", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.AddComponentParameter(27, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onAddClick));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(28, "\r\n\r\n            ");
            __builder.OpenElement(29, "div");
            __builder.AddAttribute(30, "class", "col-xs-2 col-sm-2 col-lg-2 col-md-2");
            // The remove button sends its click to onRemoveClick. Nothing is deleted here; that
            // method only opens the confirmation dialog when rows are checked.
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfButton>(31);
            __builder.AddComponentParameter(32, "title", "Rimuovi");
            __builder.AddComponentParameter(33, "IconCss", "fa fa-trash");
            __builder.AddComponentParameter(34, "CssClass", "e-small e-round mb-2");
            __builder.AddComponentParameter(35, "IsPrimary", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.AddComponentParameter(36, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onRemoveClick));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(37, "\r\n\r\n        ");
            // Builds the SfGrid through the TypeInference helper. The element type is taken from
            // Array_CausaliMagazzino, so TValue becomes CausaleMagazzino. The three true values
            // turn on, in order, AllowFiltering, AllowSorting and AllowPaging. The last lambda
            // stores the rendered grid instance in Grid.
            __Blazor.SolmeRo.Components.Pages.Reserved.TabelleForms.CausaliMagazzino.CausaliMagazzinoPage.TypeInference.CreateSfGrid_0(__builder, 38, 39, 
#nullable restore
                                 Array_CausaliMagazzino

#nullable disable
            , 40, 
#nullable restore
                                                                  true

#nullable disable
            , 41, 
#nullable restore
                                                                   true

#nullable disable
            , 42, 
#nullable restore
                                                              true

#nullable disable
            , 43, (__builder2) => {
                __builder2.OpenComponent<global::Syncfusion.Blazor.Grids.GridFilterSettings>(44);
                // Filtering uses the Excel-style filter menu on each column that allows it.
                __builder2.AddComponentParameter(45, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Syncfusion.Blazor.Grids.FilterType>(global::Syncfusion.Blazor.Grids.FilterType.Excel));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(46, "\r\n            ");
                __builder2.OpenComponent<global::Syncfusion.Blazor.Grids.GridPageSettings>(47);
                // Shows 20 rows per page. PageSizes set to true adds a page-size chooser to the
                // pager, so the user can change this value.
                __builder2.AddComponentParameter(48, "PageSize", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(20));
                __builder2.AddComponentParameter(49, "PageSizes", 
#nullable restore
                                                                      true

#nullable disable
                );
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(50, "\r\n            ");
                // Rows are selected only through the checkbox column, several at a time.
                // PersistSelection asks the grid to keep checked rows across paging and filtering,
                // which is why GetSelectedRecordsAsync can return rows that are not on the current
                // page.
                __builder2.OpenComponent<global::Syncfusion.Blazor.Grids.GridSelectionSettings>(51);
                __builder2.AddComponentParameter(52, "CheckboxOnly", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                __builder2.AddComponentParameter(53, "PersistSelection", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                __builder2.AddComponentParameter(54, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Syncfusion.Blazor.Grids.SelectionType>(global::Syncfusion.Blazor.Grids.SelectionType.Multiple));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(55, "\r\n            ");
                __builder2.OpenComponent<global::Syncfusion.Blazor.Grids.GridEvents<global::Models.CausaleMagazzino>>(56);
                // A double-click on a row calls RecordDoubleClickHandler, which opens that row's
                // Codice in EDIT mode.
                __builder2.AddComponentParameter(57, "OnRecordDoubleClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Syncfusion.Blazor.Grids.RecordDoubleClickEventArgs<Models.CausaleMagazzino>>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Syncfusion.Blazor.Grids.RecordDoubleClickEventArgs<Models.CausaleMagazzino>>(this, 
#nullable restore
                                                                              RecordDoubleClickHandler

#nullable disable
                )));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(58, "\r\n            ");
                __builder2.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumns>(59);
                __builder2.AddAttribute(60, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    // The checkbox column drives multi-selection. Filtering and sorting are
                    // switched off for it because it holds no data field. Its width is a fixed 50
                    // pixels.
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(61);
                    __builder3.AddComponentParameter(62, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Syncfusion.Blazor.Grids.ColumnType>(global::Syncfusion.Blazor.Grids.ColumnType.CheckBox));
                    __builder3.AddComponentParameter(63, "AllowFiltering", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
                    __builder3.AddComponentParameter(64, "AllowSorting", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
                    __builder3.AddComponentParameter(65, "Width", "50");
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(66, "\r\n                ");
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(67);
                    // Field names must match CausaleMagazzino property names exactly, because the
                    // grid binds columns by these strings. The three data columns share their
                    // width as 20% + 70% + 10% = 100%.
                    __builder3.AddComponentParameter(68, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Codice"));
                    __builder3.AddComponentParameter(69, "HeaderText", "Codice");
                    __builder3.AddComponentParameter(70, "TextAlign", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Syncfusion.Blazor.Grids.TextAlign>(global::Syncfusion.Blazor.Grids.TextAlign.Left));
                    __builder3.AddComponentParameter(71, "Width", "20%");
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(72, "\r\n                ");
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(73);
                    __builder3.AddComponentParameter(74, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Descrizione"));
                    __builder3.AddComponentParameter(75, "HeaderText", "Descrizione");
                    __builder3.AddComponentParameter(76, "TextAlign", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Syncfusion.Blazor.Grids.TextAlign>(global::Syncfusion.Blazor.Grids.TextAlign.Left));
                    __builder3.AddComponentParameter(77, "Width", "70%");
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(78, "\r\n                ");
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(79);
                    __builder3.AddComponentParameter(80, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Tipo"));
                    __builder3.AddComponentParameter(81, "HeaderText", "Tipo");
                    __builder3.AddComponentParameter(82, "TextAlign", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Syncfusion.Blazor.Grids.TextAlign>(global::Syncfusion.Blazor.Grids.TextAlign.Center));
                    __builder3.AddComponentParameter(83, "Width", "10%");
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            , 84, (__value) => {
#nullable restore
                                              // Replaces the placeholder instance created in the
                                              // field initializer with the live grid component.
                                              // Grid calls such as GetSelectedRecordsAsync act on
                                              // this captured instance.
                                              Grid = __value;

#nullable disable
            }
            );
            __builder.CloseElement();
#nullable restore
}

#nullable disable
            // Modal confirmation dialog for removal. Visible is read from RemoveDialogVisibility
            // on every render, and VisibleChanged writes the dialog's own visibility changes back
            // into that flag so the two stay in step.
            __builder.OpenComponent<global::Syncfusion.Blazor.Popups.SfDialog>(85);
            __builder.AddComponentParameter(86, "Width", "50%");
            __builder.AddComponentParameter(87, "Height", "50%");
            __builder.AddComponentParameter(88, "IsModal", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.AddComponentParameter(89, "Visible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(RemoveDialogVisibility));
            __builder.AddComponentParameter(90, "VisibleChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => RemoveDialogVisibility = __value, RemoveDialogVisibility))));
            __builder.AddAttribute(91, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::Syncfusion.Blazor.Popups.DialogTemplates>(92);
                __builder2.AddAttribute(93, "Header", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(94, " Attenzione ");
                }
                ));
                __builder2.AddAttribute(95, "Content", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    // Fixed confirmation text. The actual rows to delete are those already copied
                    // into SelectedRows by onRemoveClick.
                    __builder3.AddMarkupContent(96, "<p>Confermi la rimozione delle Causali Magazzino selezionate?</p>");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(97, "\r\n    ");
                __builder2.OpenComponent<global::Syncfusion.Blazor.Popups.DialogButtons>(98);
                __builder2.AddAttribute(99, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Popups.DialogButton>(100);
                    // "No" is the primary button, so the default choice is to keep the records.
                    __builder3.AddComponentParameter(101, "Content", "No");
                    __builder3.AddComponentParameter(102, "IsPrimary", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                    __builder3.AddComponentParameter(103, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, RemoveDlgNoButtonClick)));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(104, "\r\n        ");
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Popups.DialogButton>(105);
                    // "Si" runs RemoveDlgSiButtonClick, which performs the deletes.
                    __builder3.AddComponentParameter(106, "Content", "Si");
                    __builder3.AddComponentParameter(107, "IsPrimary", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
                    __builder3.AddComponentParameter(108, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, RemoveDlgSiButtonClick)));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(109, "\r\n    ");
                __builder2.OpenComponent<global::Syncfusion.Blazor.Popups.DialogAnimationSettings>(110);
                __builder2.AddComponentParameter(111, "Effect", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Syncfusion.Blazor.Popups.DialogEffect>(global::Syncfusion.Blazor.Popups.DialogEffect.Zoom));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(112, "\r\n\r\n");
            // Modal error dialog, bound to ErrorDialogVisibility in the same two-way way as the
            // removal dialog.
            __builder.OpenComponent<global::Syncfusion.Blazor.Popups.SfDialog>(113);
            __builder.AddComponentParameter(114, "Width", "50%");
            __builder.AddComponentParameter(115, "Height", "50%");
            __builder.AddComponentParameter(116, "IsModal", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.AddComponentParameter(117, "Visible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(ErrorDialogVisibility));
            __builder.AddComponentParameter(118, "VisibleChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ErrorDialogVisibility = __value, ErrorDialogVisibility))));
            __builder.AddAttribute(119, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::Syncfusion.Blazor.Popups.DialogTemplates>(120);
                __builder2.AddAttribute(121, "Header", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(122, " Attenzione ");
                }
                ));
                __builder2.AddAttribute(123, "Content", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenElement(124, "div");
#nullable restore
                     // Shows the accumulated MsgError text, built by RemoveDlgSiButtonClick from
                     // the descriptions of the rows that failed.
                     __builder3.AddContent(125, MsgError);

#nullable disable
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(126, "\r\n    ");
                __builder2.OpenComponent<global::Syncfusion.Blazor.Popups.DialogButtons>(127);
                __builder2.AddAttribute(128, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Popups.DialogButton>(129);
                    __builder3.AddComponentParameter(130, "Content", "OK");
                    __builder3.AddComponentParameter(131, "IsPrimary", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                    // The OK button only hides the dialog. MsgError is cleared at the start of the
                    // next delete run.
                    __builder3.AddComponentParameter(132, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ErrorDlgOKButtonClick)));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(133, "\r\n    ");
                __builder2.OpenComponent<global::Syncfusion.Blazor.Popups.DialogAnimationSettings>(134);
                __builder2.AddComponentParameter(135, "Effect", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Syncfusion.Blazor.Popups.DialogEffect>(global::Syncfusion.Blazor.Popups.DialogEffect.Zoom));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        #pragma warning restore 1998
#nullable restore
       
    /// <summary>
    /// The grid's data source, and also the loading switch: null shows the spinner, and any list,
    /// even an empty one, shows the grid.
    /// </summary>
    public List<CausaleMagazzino>? Array_CausaliMagazzino { get; set; }
    

    [Inject]
    private IJSRuntime JS { get; set; }

    [Inject]
    private NavigationManager NavManager { get; set; }

    [Inject]
    private HttpClient Http { get; set; }

    /// <summary>
    /// Filled by SetHttpTokenAndDb from the matching MauiProgram values before the first request.
    /// </summary>
    public string UserRole { get; set; } = string.Empty;
    public string CodiceUtente { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;

    /// <summary>
    /// Starts as a standalone instance. It is overwritten by the component reference once the grid
    /// is actually rendered.
    /// </summary>
    SfGrid<CausaleMagazzino> Grid = new SfGrid<CausaleMagazzino>();

    /// <summary>
    /// Snapshot of the checked grid rows, taken when remove is clicked. RemoveDlgSiButtonClick
    /// iterates this list, not the grid's live selection.
    /// </summary>
    public List<CausaleMagazzino>? SelectedRows { get; set; }

    /// <summary>
    /// Empty means no delete error in the current run. Any text here makes RemoveDlgSiButtonClick
    /// show the error dialog and skip the reload.
    /// </summary>
    string MsgError = "";

    /// <summary>
    /// Runs once when the component starts. Because the GET is awaited, Blazor renders once before
    /// it completes, with the list still null, which produces the spinner. On success or on any
    /// exception the list becomes non-null, so the final render shows the grid. A failed load
    /// therefore looks like an empty table.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Must run before the GET so the request carries the bearer token.
        SetHttpTokenAndDb();
        try
        {
            var causaliMagazzino = await Http.GetFromJsonAsync<List<CausaleMagazzino>>("api/CausaliMagazzino");
            // A null JSON body, for example the literal null, becomes an empty list so the render
            // still leaves the spinner branch.
            Array_CausaliMagazzino = causaliMagazzino ?? new List<CausaleMagazzino>();
        }
        catch (Exception ex)
        {
            var msg = ex.Message;
            Array_CausaliMagazzino = new List<CausaleMagazzino>();
        }
        // Queues a render through the component's dispatcher so the grid replaces the spinner with
        // the loaded data.
        await InvokeAsync(() => StateHasChanged());
    }

    /// <summary>
    /// Prepares the injected HttpClient for every later call on this page, including the deletes.
    /// </summary>
    protected void SetHttpTokenAndDb()
    {
        // Clear removes every default header on this HttpClient instance, not only Authorization,
        // so any header set elsewhere on the same instance is dropped before the token is applied.
        Http.DefaultRequestHeaders.Clear();
        Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
        CodiceUtente = MauiProgram.Codice;
        UserName = MauiProgram.UserName;
        UserRole = MauiProgram.UserRole;
    }

    /// <summary>
    /// Navigates to the relative URI "reserved", which NavigationManager resolves against the
    /// application's base URI.
    /// </summary>
    private void onReservedClick(MouseEventArgs args) {

        NavManager.NavigateTo("reserved");
    } 
       
    /// <summary>
    /// Opens the add/edit route with mode and code joined by "|". NEW is paired with a fixed code
    /// part, since no record exists yet.
    /// </summary>
    private void onAddClick(MouseEventArgs args) {

        NavManager.NavigateTo("addeditCausaleMagazzino/NEW|XXX");
    } 


    public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<CausaleMagazzino> args)
    {
        // Same route as add, but in EDIT mode with the double-clicked row's Codice. For example,
        // row Codice "A1" yields addeditCausaleMagazzino/EDIT|A1.
        NavManager.NavigateTo("addeditCausaleMagazzino/EDIT|" + args.RowData.Codice);
    }

    /// <summary>
    /// Because this is async void, the dialog flag is set after the click callback has already
    /// completed. An explicit render then shows the dialog.
    /// </summary>
    private async void onRemoveClick(MouseEventArgs args) {
        // Copies the grid's current checked rows, including rows on other pages because of
        // PersistSelection. With none checked, nothing happens and the dialog stays closed.
        SelectedRows = await Grid.GetSelectedRecordsAsync();
        if (SelectedRows.Count > 0) {
            RemoveDialogVisibility = true;
            await InvokeAsync(() => StateHasChanged());
        }
    }

    /// <summary>
    /// Synchronous, so Blazor re-renders automatically after this EventCallback returns and the
    /// dialog closes.
    /// </summary>
    private void ErrorDlgOKButtonClick() {
        ErrorDialogVisibility = false;
    }

    /// <summary>
    /// Cancels the removal. Unchecking the grid's rows means the next remove click starts from an
    /// empty selection.
    /// </summary>
    private async void RemoveDlgNoButtonClick()
    {
        await Grid.ClearSelectionAsync();
        RemoveDialogVisibility = false;
        await InvokeAsync(() => StateHasChanged());
    }

    /// <summary>
    /// Deletes the rows in SelectedRows one at a time, awaiting each request before the next. The
    /// dialog is hidden and MsgError reset first, so the messages from a previous run are not
    /// carried over.
    /// </summary>
    private async void RemoveDlgSiButtonClick(MouseEventArgs args) {

        RemoveDialogVisibility = false;
        MsgError = "";

        if (SelectedRows != null && SelectedRows.Count > 0) {
            foreach (var item in SelectedRows){
                try
                {
                    // A delete counts as successful only when the API returns a record whose
                    // Codice equals the requested one. A null body is replaced by a new
                    // CausaleMagazzino, so its Codice is compared in the same way instead of being
                    // dereferenced while null.
                    var del_cau = await Http.DeleteFromJsonAsync<CausaleMagazzino>("api/CausaliMagazzino/" + item.Codice) ?? new CausaleMagazzino();
                    if (del_cau.Codice != item.Codice)
                    {
                        // Appends the full prefix and description with no separator. Two
                        // mismatching rows Alfa and Beta in a row give "Errore rimozione Causale
                        // Magazzino: AlfaErrore rimozione Causale Magazzino: Beta".
                        MsgError += "Errore rimozione Causale Magazzino: " + item.Descrizione;
                    }

                }
                catch (Exception ex)
                {
                    var msg = ex.Message;
                    // For exceptions, the first error gets the prefix and each later one adds " -
                    // " plus its description. For example, throwing rows Alfa then Beta give
                    // "Errore rimozione Causale Magazzino: Alfa - Beta".
                    if (MsgError == "")
                        MsgError += "Errore rimozione Causale Magazzino: " + item.Descrizione;
                    else
                        MsgError += " - " + item.Descrizione;
                }
            }
            // On any error the list is not reloaded, so rows that were deleted before a failure
            // stay visible in the grid until the page loads again.
            if (MsgError != "")
                ErrorDialogVisibility = true;
            else
            {
                // aggiorno l'elenco per vedere le modifiche
                try
                {
                    // Reloads only after every delete succeeded. If this reload throws, the old
                    // list stays in place and no message is shown.
                    var causaliMagazzino = await Http.GetFromJsonAsync<List<CausaleMagazzino>>("api/CausaliMagazzino");
                    Array_CausaliMagazzino = causaliMagazzino ?? new List<CausaleMagazzino>();
                }
                catch (Exception ex)
                {
                    var msg = ex.Message;
                }
            }
        }
        // Queues a render so the hidden confirmation dialog, an opened error dialog or the
        // reloaded grid data appear on screen.
        await InvokeAsync(() => StateHasChanged());
    }

    /// <summary>
    /// Drive the Visible parameter of the two SfDialog components. They are set by the handlers
    /// above and written back by the dialogs through VisibleChanged.
    /// </summary>
    public bool RemoveDialogVisibility;
    public bool ErrorDialogVisibility;

#nullable disable
    }
}
#pragma warning restore 1591
namespace __Blazor.SolmeRo.Components.Pages.Reserved.TabelleForms.CausaliMagazzino.CausaliMagazzinoPage
{
    #line hidden
    /// <summary>
    /// Holds a generic helper whose type parameter is inferred from the grid's data source, so
    /// SfGrid&lt;TValue&gt; can be opened without naming CausaleMagazzino at the call.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// Each seq argument is the fixed sequence number for the matching frame, passed in from
        /// BuildRenderTree. For example, seq 38 opens the grid and __seq0 = 39 carries DataSource,
        /// keeping the numbering stable across renders.
        /// </summary>
        public static void CreateSfGrid_0<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.IEnumerable<TValue> __arg0, int __seq1, global::System.Boolean __arg1, int __seq2, global::System.Boolean __arg2, int __seq3, global::System.Boolean __arg3, int __seq4, global::Microsoft.AspNetCore.Components.RenderFragment __arg4, int __seq5, global::System.Action<global::Syncfusion.Blazor.Grids.SfGrid<TValue>> __arg5)
        {
            __builder.OpenComponent<global::Syncfusion.Blazor.Grids.SfGrid<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "DataSource", __arg0);
            __builder.AddComponentParameter(__seq1, "AllowFiltering", __arg1);
            __builder.AddComponentParameter(__seq2, "AllowSorting", __arg2);
            __builder.AddComponentParameter(__seq3, "AllowPaging", __arg3);
            __builder.AddComponentParameter(__seq4, "ChildContent", __arg4);
            // Registers a callback that receives the rendered component instance, casts it to
            // SfGrid<TValue> and hands it to __arg5. This is how Grid gets its live value.
            __builder.AddComponentReferenceCapture(__seq5, (__value) => { __arg5((global::Syncfusion.Blazor.Grids.SfGrid<TValue>)__value); });
            __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
