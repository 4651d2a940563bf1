#pragma warning disable 1591

namespace SolmeRo.Components.Pages.Reserved.TabelleForms.CausaliMagazzino
{
    #line default
    #line hidden
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using FluentValidation;
#nullable restore
#line 1 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using System.Net.Http;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using System.Net.Http.Json;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Microsoft.AspNetCore.Components.Forms;

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Microsoft.AspNetCore.Components.Routing;

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Microsoft.AspNetCore.Components.Web;

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Microsoft.AspNetCore.Components.Web.Virtualization;

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Microsoft.JSInterop;

#line default
#line hidden
#nullable disable
#nullable restore
#line 8 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using SolmeRo;

#line default
#line hidden
#nullable disable
#nullable restore
#line 9 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line 10 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using SolmeRo.Components;

#line default
#line hidden
#nullable disable
#nullable restore
#line 11 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Syncfusion.Blazor;

#line default
#line hidden
#nullable disable
#nullable restore
#line 12 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Syncfusion.Blazor.Grids;

#line default
#line hidden
#nullable disable
#nullable restore
#line 13 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Syncfusion.Blazor.Buttons;

#line default
#line hidden
#nullable disable
#nullable restore
#line 14 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Syncfusion.Blazor.Inputs;

#line default
#line hidden
#nullable disable
#nullable restore
#line 15 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Syncfusion.Blazor.DropDowns;

#line default
#line hidden
#nullable disable
#nullable restore
#line 16 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 17 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Syncfusion.Blazor.Popups;

#line default
#line hidden
#nullable disable
#nullable restore
#line 18 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 19 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Syncfusion.Blazor.Grids;

#line default
#line hidden
#nullable disable
#nullable restore
#line 20 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using SolmeRo.Helpers;

#line default
#line hidden
#nullable disable
#nullable restore
#line 21 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Syncfusion.Blazor.Navigations;

#line default
#line hidden
#nullable disable
#nullable restore
#line 22 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 23 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Syncfusion.Blazor.Spinner;

#line default
#line hidden
#nullable disable
#nullable restore
#line 24 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using System.Text.Json;

#line default
#line hidden
#nullable disable
#nullable restore
#line 25 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Syncfusion.Blazor.DataForm;

#line default
#line hidden
#nullable disable
#nullable restore
#line 26 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Syncfusion.Blazor.Calendars;

#line default
#line hidden
#nullable disable
#nullable restore
#line 27 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 28 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Microsoft.JSInterop;

#line default
#line hidden
#nullable disable
#nullable restore
#line 29 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using SolmeRo;

#line default
#line hidden
#nullable disable
#nullable restore
#line 30 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using SolmeRo.Helpers;

#line default
#line hidden
#nullable disable
#nullable restore
#line 31 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Microsoft.AspNetCore.Components.Authorization;

#line default
#line hidden
#nullable disable
#nullable restore
#line 32 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/_Imports.razor"
using Blazored.FluentValidation;

#line default
#line hidden
#nullable disable
    [global::Microsoft.AspNetCore.Components.RouteAttribute("/addeditcausalemagazzino/{*ParameterID}")]
    [global::Microsoft.AspNetCore.Components.LayoutAttribute(typeof(global::SolmeRo.Components.Layout.TabelleLayout))]
    public class AddEditCausaliMagazzinoPage : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(2, "Anagrafica Causale Magazzino");
            }
            ));
            __builder.CloseComponent();
#nullable restore
#line 11 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 12 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
 if (SelectedRK == null) 
{

#line default
#line hidden
#nullable disable
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "row");
            __builder.AddAttribute(5, "style", "height:500px");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "col-sm");
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", "spin-row");
            __builder.OpenComponent<global::Syncfusion.Blazor.Spinner.SfSpinner>(10);
            __builder.AddComponentParameter(11, "Size", "80");
            __builder.AddComponentParameter(12, "Label", "Lettura dati in corso... Attendere");
            __builder.AddComponentParameter(13, "Type", global::Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
            __builder.AddComponentParameter(14, "Visible", 
#nullable restore
#line 23 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                                                             true

#line default
#line hidden
#nullable disable
            );
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
#nullable restore
#line 26 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
}
else
{

#line default
#line hidden
#nullable disable
#nullable restore
#line 28 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
     if (fAddRecord)
    {

#line default
#line hidden
#nullable disable
            __builder.OpenElement(15, "div");
            __builder.AddAttribute(16, "class", "row");
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "col-2");
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfButton>(19);
            __builder.AddComponentParameter(20, "title", "Back");
            __builder.AddComponentParameter(21, "IconCss", "fa fa-arrow-left");
            __builder.AddComponentParameter(22, "CssClass", "e-small e-round mb-2");
            __builder.AddComponentParameter(23, "IsPrimary", 
#nullable restore
#line 33 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                  true

#line default
#line hidden
#nullable disable
            );
            __builder.AddComponentParameter(24, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 33 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                                                                                            onBackPageClick

#line default
#line hidden
#nullable disable
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(25, "\r\n            ");
            __builder.AddMarkupContent(26, "<div class=\"col-10 d-flex justify-content-center \"><h2> Aggiungi nuova Causale Magazzino</h2></div>");
            __builder.CloseElement();
#nullable restore
#line 39 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
    }
    else
    {

#line default
#line hidden
#nullable disable
            __builder.OpenElement(27, "div");
            __builder.AddAttribute(28, "class", "row");
            __builder.OpenElement(29, "div");
            __builder.AddAttribute(30, "class", "col-2");
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfButton>(31);
            __builder.AddComponentParameter(32, "title", "Back");
            __builder.AddComponentParameter(33, "IconCss", "fa fa-arrow-left");
            __builder.AddComponentParameter(34, "CssClass", "e-small e-round mb-2");
            __builder.AddComponentParameter(35, "IsPrimary", 
#nullable restore
#line 45 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                  true

#line default
#line hidden
#nullable disable
            );
            __builder.AddComponentParameter(36, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 45 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                                                                                            onBackPageClick

#line default
#line hidden
#nullable disable
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(37, "\r\n            ");
            __builder.OpenElement(38, "div");
            __builder.AddAttribute(39, "class", "col-10 d-flex justify-content-center ");
            __builder.OpenElement(40, "h2");
            __builder.AddContent(41, " Modifica dati Causale Magazzino ");
            __builder.AddContent(42, 
#nullable restore
#line 48 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                   SelectedRK.Descrizione

#line default
#line hidden
#nullable disable
            );
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
#nullable restore
#line 50 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
    }

#line default
#line hidden
#nullable disable
            __builder.OpenElement(43, "div");
            __builder.AddAttribute(44, "class", "row");
            __builder.OpenElement(45, "div");
            __builder.AddAttribute(46, "class", "col-md-12");
            __builder.OpenComponent<global::Syncfusion.Blazor.Navigations.SfTab>(47);
            __builder.AddAttribute(48, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::Syncfusion.Blazor.Navigations.TabAnimationSettings>(49);
                __builder2.AddAttribute(50, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Navigations.TabAnimationPrevious>(51);
                    __builder3.AddComponentParameter(52, "Effect", global::Syncfusion.Blazor.AnimationEffect.SlideRightIn);
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(53, "\r\n                    ");
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Navigations.TabAnimationNext>(54);
                    __builder3.AddComponentParameter(55, "Effect", global::Syncfusion.Blazor.AnimationEffect.SlideRightIn);
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(56, "\r\n                ");
                __builder2.OpenComponent<global::Syncfusion.Blazor.Navigations.TabItems>(57);
                __builder2.AddAttribute(58, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Navigations.TabItem>(59);
                    __builder3.AddAttribute(60, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Navigations.TabHeader>(61);
                        __builder4.AddComponentParameter(62, "Text", "Dati Anagrafici");
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.AddAttribute(63, "ContentTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<global::Syncfusion.Blazor.DataForm.SfDataForm>(64);
                        __builder4.AddComponentParameter(65, "Model", 
#nullable restore
#line 62 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                  SelectedRK

#line default
#line hidden
#nullable disable
                        );
                        __builder4.AddComponentParameter(66, "ColumnCount", 
#nullable restore
#line 62 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                         12

#line default
#line hidden
#nullable disable
                        );
                        __builder4.AddComponentParameter(67, "ColumnSpacing", "10px");
                        __builder4.AddComponentParameter(68, "OnValidSubmit", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Forms.EditContext>(this, 
#nullable restore
#line 64 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                onValidSubmitHandler

#line default
#line hidden
#nullable disable
                        ));
                        __builder4.AddComponentParameter(69, "OnInvalidSubmit", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Forms.EditContext>(this, 
#nullable restore
#line 65 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                  OnInvalidSubmitHandler

#line default
#line hidden
#nullable disable
                        ));
                        __builder4.AddComponentParameter(70, "ButtonsAlignment", global::Syncfusion.Blazor.DataForm.FormButtonsAlignment.Right);
                        __builder4.AddAttribute(71, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<global::Syncfusion.Blazor.DataForm.FormValidator>(72);
                            __builder5.AddAttribute(73, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<global::Blazored.FluentValidation.FluentValidationValidator>(74);
                                __builder6.AddComponentParameter(75, "Validator", 
#nullable restore
#line 69 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                           causalemagazzinoValidation

#line default
#line hidden
#nullable disable
                                );
                                __builder6.CloseComponent();
                            }
                            ));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(76, "\r\n                                ");
                            __builder5.OpenComponent<global::Syncfusion.Blazor.DataForm.FormItems>(77);
                            __builder5.AddAttribute(78, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<global::Syncfusion.Blazor.DataForm.FormItem>(79);
                                __builder6.AddComponentParameter(80, "Field", "Codice");
                                __builder6.AddComponentParameter(81, "LabelText", "Codice:");
                                __builder6.AddComponentParameter(82, "ColumnSpan", 
#nullable restore
#line 71 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                               4

#line default
#line hidden
#nullable disable
                                );
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(83, "\r\n                                    ");
                                __builder6.OpenComponent<global::Syncfusion.Blazor.DataForm.FormItem>(84);
                                __builder6.AddComponentParameter(85, "Field", "Descrizione");
                                __builder6.AddComponentParameter(86, "LabelText", "Descrizione:");
                                __builder6.AddComponentParameter(87, "ColumnSpan", 
#nullable restore
#line 75 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                               8

#line default
#line hidden
#nullable disable
                                );
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(88, "\r\n                                    ");
                                __builder6.OpenComponent<global::Syncfusion.Blazor.DataForm.FormItem>(89);
                                __builder6.AddComponentParameter(90, "Field", "Tipo");
                                __builder6.AddComponentParameter(91, "ColumnSpan", 
#nullable restore
#line 79 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                               6

#line default
#line hidden
#nullable disable
                                );
                                __builder6.AddAttribute(92, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                    __builder7.OpenComponent<global::Syncfusion.Blazor.DataForm.Template>(93);
                                    __builder7.AddAttribute(94, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                        __builder8.AddMarkupContent(95, "<label class=\"e-form-label\">Tipo Causale</label>\r\n                                            ");
                                        __Blazor.SolmeRo.Components.Pages.Reserved.TabelleForms.CausaliMagazzino.AddEditCausaliMagazzinoPage.TypeInference.CreateSfRadioButton_0(__builder8, 96, 97, "Entrata", 98, "options1", 99, "E", 100, 
#nullable restore
#line 82 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                                                                                                    SelectedRK.Tipo

#line default
#line hidden
#nullable disable
                                        , 101, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => SelectedRK.Tipo = __value, 
#nullable restore
#line 82 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                                                                                                                                              SelectedRK.Tipo

#line default
#line hidden
#nullable disable
                                        )), 102, () => 
#nullable restore
#line 82 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                                                                                                                                                          SelectedRK.Tipo

#line default
#line hidden
#nullable disable
                                        );
                                        __builder8.AddMarkupContent(103, "\r\n                                            ");
                                        __Blazor.SolmeRo.Components.Pages.Reserved.TabelleForms.CausaliMagazzino.AddEditCausaliMagazzinoPage.TypeInference.CreateSfRadioButton_1(__builder8, 104, 105, "Uscita", 106, "options2", 107, "U", 108, 
#nullable restore
#line 83 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                                                                                                      SelectedRK.Tipo

#line default
#line hidden
#nullable disable
                                        , 109, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => SelectedRK.Tipo = __value, 
#nullable restore
#line 83 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                                                                                                                                                SelectedRK.Tipo

#line default
#line hidden
#nullable disable
                                        )), 110, () => 
#nullable restore
#line 83 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                                                                                                                                                            SelectedRK.Tipo

#line default
#line hidden
#nullable disable
                                        );
                                    }
                                    ));
                                    __builder7.CloseComponent();
                                }
                                ));
                                __builder6.CloseComponent();
                            }
                            ));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(111, "\r\n                                ");
                            __builder5.OpenComponent<global::Syncfusion.Blazor.DataForm.FormButtons>(112);
                            __builder5.AddAttribute(113, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<global::Syncfusion.Blazor.Buttons.SfButton>(114);
                                __builder6.AddAttribute(115, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                    __builder7.AddContent(116, "Registra");
                                }
                                ));
                                __builder6.CloseComponent();
                            }
                            ));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
#nullable restore
#line 98 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
}

#line default
#line hidden
#nullable disable
            __builder.OpenComponent<global::Syncfusion.Blazor.Popups.SfDialog>(117);
            __builder.AddComponentParameter(118, "Width", "50%");
            __builder.AddComponentParameter(119, "Height", "50%");
            __builder.AddComponentParameter(120, "IsModal", 
#nullable restore
#line 100 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                      true

#line default
#line hidden
#nullable disable
            );
            __builder.AddComponentParameter(121, "Visible", 
#nullable restore
#line 100 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                  ErrorDialogVisibility

#line default
#line hidden
#nullable disable
            );
            __builder.AddComponentParameter(122, "VisibleChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ErrorDialogVisibility = __value, 
#nullable restore
#line 100 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                                                                                                             ErrorDialogVisibility

#line default
#line hidden
#nullable disable
            )));
            __builder.AddAttribute(123, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::Syncfusion.Blazor.Popups.DialogTemplates>(124);
                __builder2.AddAttribute(125, "Header", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(126, " Attenzione ");
                }
                ));
                __builder2.AddAttribute(127, "Content", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenElement(128, "div");
                    __builder3.AddContent(129, 
#nullable restore
#line 106 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                    MsgError

#line default
#line hidden
#nullable disable
                    );
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(130, "\r\n    ");
                __builder2.OpenComponent<global::Syncfusion.Blazor.Popups.DialogButtons>(131);
                __builder2.AddAttribute(132, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Popups.DialogButton>(133);
                    __builder3.AddComponentParameter(134, "Content", "OK");
                    __builder3.AddComponentParameter(135, "IsPrimary", 
#nullable restore
#line 108 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                               true

#line default
#line hidden
#nullable disable
                    );
                    __builder3.AddComponentParameter(136, "OnClick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 108 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
                                                                                             ErrorDlgOKButtonClick

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(137, "\r\n    ");
                __builder2.OpenComponent<global::Syncfusion.Blazor.Popups.DialogAnimationSettings>(138);
                __builder2.AddComponentParameter(139, "Effect", global::Syncfusion.Blazor.Popups.DialogEffect.None);
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        #pragma warning restore 1998
#nullable restore
#line 110 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
       public Models.CausaleMagazzino SelectedRK { get; set; }

    /// <summary>
    /// onInitializedAsync
    /// </summary>
    /// <returns></returns>
    protected override async Task OnInitializedAsync()
    {
        SetHttpTokenAndDb();

        // Esamina se e' immissione o variazione
        var array_param = ParameterID.Split("|", StringSplitOptions.None);
        if (array_param[0] != "NEW")
        {
            // Variazione
            array_param[1] = array_param[1].Replace("'", "");
            // Recupera il record da passare al stato di variazione
            CausaleMagazzino causale = null;
            try
            {
                causale = await Http.GetFromJsonAsync<CausaleMagazzino>("api/CausaliMagazzino/" + array_param[1]);
            }
            catch (System.Net.Http.HttpRequestException)
            {
                causale = null;
            }
            if (causale == null)
            {
                causale = new CausaleMagazzino();
            }

            // Esamina se trovato il record richiesto
            if (causale.Codice == array_param[1])
            {
                fAddRecord = false;
                // Imposta lo stato di variazione
                SelectedRK = new();
                MapHelper.CopyPropertiesTo(causale, SelectedRK);
            }
            else
            {
                // Imposta lo stato di immissione
                SelectedRK = new();
                fAddRecord = true;
            }
        }
        else
        {
            // Imposta lo stato di immissione
            SelectedRK = new();
            fAddRecord = true;
        }
        await InvokeAsync(StateHasChanged);
    }

    protected void SetHttpTokenAndDb()
    {
        Http.DefaultRequestHeaders.Clear();
        Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
        CodiceUtente = MauiProgram.Codice;
        UserName = MauiProgram.UserName;
        UserRole = MauiProgram.UserRole;
    }
    private void onBackPageClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
    {
        NavManager.NavigateTo("CausaliMagazzino", false);
    }
    public void OnInvalidSubmitHandler()
    {
    }
    public async void onValidSubmitHandler()
    {
        MsgError = "";
        if (fAddRecord == true)
        {
            try
            {
                var response = await Http.PostAsJsonAsync<CausaleMagazzino>("api/CausaliMagazzino", SelectedRK);
                if (response.IsSuccessStatusCode == false)
                {

                    MsgError = "Errore immissione Causale Magazzino: " + SelectedRK.Descrizione;
                }
            }
            catch (System.Exception)
            {
                MsgError = "Errore immissione Causale Magazzino: " + SelectedRK.Descrizione;
            }
        }
        else
        {
            try
            {
                var response = await Http.PutAsJsonAsync<CausaleMagazzino>("api/CausaliMagazzino/" + SelectedRK.Codice, SelectedRK);
                if (response.IsSuccessStatusCode == false)
                {
                    MsgError = "Errore aggiornamento Causale Magazzino: " + SelectedRK.Descrizione;
                }
            }
            catch (System.Exception)
            {
                MsgError = "Errore aggiornamento Causale Magazzino : " + SelectedRK.Descrizione;
            }
        }
        if (MsgError != "") {
            ErrorDialogVisibility = true;
            await InvokeAsync(StateHasChanged);
           }
        else {
            NavManager.NavigateTo("causalimagazzino");
        }
    }

    private void ErrorDlgOKButtonClick()
    {
        ErrorDialogVisibility = false;
    }

#line default
#line hidden
#nullable disable
#nullable restore
#line 231 "/Applicazioni_winui/clattpavo2025-25-02-2025-1007/SolmeRo/Components/Pages/Reserved/TabelleForms/CausaliMagazzino/AddEditCausaliMagazzinoPage.razor"
 
    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private HttpClient Http { get; set; }
    [Parameter]
    public string ParameterID { get; set; } = string.Empty;
    private causalemagazzinoValidator causalemagazzinoValidation = new causalemagazzinoValidator();
	private string MsgError = "";

    public bool ErrorDialogVisibility = false;
    public int ActiveTab = 0;
    public string UserRole { get; set; } = string.Empty;
    public string CodiceUtente { get; set; } = "";
    public string UserName { get; set; } = "";
    public class causalemagazzinoValidator : AbstractValidator<CausaleMagazzino>
    {
        public causalemagazzinoValidator()
        {
            RuleFor(causalemagazzino => causalemagazzino.Codice)
              .NotEmpty()
              .MinimumLength(1).WithMessage("Il Codice non deve essere vuoto")
              .MaximumLength(20).WithMessage("Il Codice non deve eccedere i 20 caratteri");
            RuleFor(causalemagazzino => causalemagazzino.Descrizione)
              .NotEmpty()
              .MinimumLength(3).WithMessage("La Descrizione deve essere piu lunga di 3 caratteri")
              .MaximumLength(50).WithMessage("La Descrizione non deve eccedere i 50 caratteri");
            RuleFor(causalemagazzino => causalemagazzino.Tipo)
                .NotEmpty().WithMessage("Il Tipo deve essere selezionato");


        }
    }
    public bool fAddRecord = true;

#line default
#line hidden
#nullable disable
    }
}
#pragma warning restore 1591
namespace __Blazor.SolmeRo.Components.Pages.Reserved.TabelleForms.CausaliMagazzino.AddEditCausaliMagazzinoPage
{
    #line hidden
    internal static class TypeInference
    {
        public static void CreateSfRadioButton_0<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.String __arg1, int __seq2, global::System.String __arg2, int __seq3, TValue __arg3, int __seq4, global::Microsoft.AspNetCore.Components.EventCallback<TValue> __arg4, int __seq5, global::System.Linq.Expressions.Expression<global::System.Func<TValue>> __arg5)
        {
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfRadioButton<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "Name", __arg1);
            __builder.AddComponentParameter(__seq2, "Value", __arg2);
            __builder.AddComponentParameter(__seq3, "Checked", __arg3);
            __builder.AddComponentParameter(__seq4, "CheckedChanged", __arg4);
            __builder.AddComponentParameter(__seq5, "ValueExpression", __arg5);
            __builder.CloseComponent();
        }
        public static void CreateSfRadioButton_1<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.String __arg1, int __seq2, global::System.String __arg2, int __seq3, TValue __arg3, int __seq4, global::Microsoft.AspNetCore.Components.EventCallback<TValue> __arg4, int __seq5, global::System.Linq.Expressions.Expression<global::System.Func<TValue>> __arg5)
        {
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfRadioButton<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "Name", __arg1);
            __builder.AddComponentParameter(__seq2, "Value", __arg2);
            __builder.AddComponentParameter(__seq3, "Checked", __arg3);
            __builder.AddComponentParameter(__seq4, "CheckedChanged", __arg4);
            __builder.AddComponentParameter(__seq5, "ValueExpression", __arg5);
            __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
