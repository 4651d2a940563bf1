/*
 * Tests the registry pages for customers, suppliers, couriers, articles, fresh articles and
 * shopping-list articles by rendering their Blazor components with bUnit. Fixtures go in through
 * API posts, and results are read back through the same API rather than trusted from the markup.
 * Each test starts logged in from the constructor and builds its data with small helpers for
 * suppliers, articles and a customer form with every drop-down chosen. A typical test fills and
 * saves an add form, reopens the record in an edit form to check and change a field, then uses the
 * list page to filter, open and remove. Validation tests submit incomplete forms, look for the
 * error text in the markup and confirm through the API that nothing was stored.
 */
using System.Text;
using Bunit;
using Models;
using SolmeRo.Components.Pages.Reserved.AnagraficheForms.Articoli;
using SolmeRo.Components.Pages.Reserved.AnagraficheForms.Clienti;
using SolmeRo.Components.Pages.Reserved.AnagraficheForms.Corrieri;
using SolmeRo.Components.Pages.Reserved.AnagraficheForms.Fornitori;
using Xunit;

namespace SolmeRo.Tests;

public class AnagraficheTests : RecordPageTests
{
    /// <summary>
    /// Every test begins after LogIn with no arguments; LogInAsAgent later logs in again as a
    /// different user for the one test that needs it.
    /// </summary>
    public AnagraficheTests() => LogIn();

    /// <summary>Picks the option with the value in the drop-down that offers it.</summary>
    static void Choose<T>(IRenderedComponent<T> page, string value) where T : Microsoft.AspNetCore.Components.IComponent
    {
        // Options can appear only after the page has loaded its lookup data, so the wait comes
        // first; without it FindAll could run too early, and Single would find no match and throw.
        page.WaitForElement($"option[value='{value}']");
        // The select is picked by the option it contains, not by its name, so each value must
        // occur in exactly one drop-down on the page; Single throws if two selects offer it.
        // Change runs through InvokeAsync on the renderer, and Wait blocks until its handler has
        // finished.
        page.InvokeAsync(() => page.FindAll("select").Single(s => s.QuerySelector($"option[value='{value}']") != null).Change(value)).Wait();
    }

    void Supplier(string codice, string nome) => Post("api/Fornitori", new Fornitore { Codice = codice, RagioneSociale = nome });

    /// <summary>
    /// The default price of 1 keeps these fixtures off a zero price, which the article form refuses
    /// in ArticleFormRefusesAZeroPrice; the first unit is fixed at PZ and the VAT type at 4.
    /// </summary>
    void Article(string id, string descrizione, string fornitore, decimal prezzo = 1) =>
        Post("api/Articoli", new Articolo { ID = id, Descrizione = descrizione, Fornitore = fornitore, IDUm1 = "PZ", IDTipoIVA = "4", PrezzoBase = prezzo });

    /// <summary>An agent user (role A) of agent AG1.</summary>
    void LogInAsAgent()
    {
        // The user is created with role A and agent code AG1, and DataScadenzaValidita is set a
        // year past today so that it lies in the future when the login follows.
        Post("api/Account/Post", new User { UserName = "banco", Password = "banco", Denominazione = "Banco", Role = "A", Codice = "AG1", DataScadenzaValidita = DateTime.Today.AddYears(1) });
        LogIn("banco", "banco");
    }

    /// <summary>The customer form with its price list, category, payment, agent AG1, bank and courier chosen.</summary>
    IRenderedComponent<AddEditClientePage> CustomerForm()
    {
        // Two agents are needed: AG1 is chosen in the form and owns price list L1, while AG2 only
        // gives another customer a different agent so filtering by agent can be checked.
        Post("api/Agenti", new Agente { Codice = "AG1", RagioneSociale = "Agente Uno" });
        Post("api/Agenti", new Agente { Codice = "AG2", RagioneSociale = "Agente Due" });
        Post("api/Banche", new Banca { Codice = "BPV", Descrizione = "Banca Pavia", ABI = "1", CAB = "2" });
        Post("api/Corrieri", new Corriere { Codice = "BRT", RagioneSociale = "Bartolini" });
        Post("api/CondizioniPagamento", new CondizionePagamento { Codice = "RD", Descrizione = "Rimessa diretta", Tipo = "R", FineMese = "N", IVAPrimaScadenza = "N" });
        Post("api/CategorieClienti", new CategoriaClienti { Codice = "BAR", Descrizione = "Bar" });
        Post("api/TestateListini", new TestataListino { IDListino = "L1", Descrizione = "Listino base", IDAgente = "AG1" });
        var add = Form<AddEditClientePage>("addeditcliente", "NEW|XXX");
        // Every code here is distinct from the others, which Choose needs because it finds each
        // drop-down by the value it offers.
        foreach (var value in new[] { "L1", "BAR", "RD", "AG1", "BPV", "BRT" }) Choose(add, value);
        return add;
    }

    [Fact]
    public void CustomersAreListedPerAgentAddedEditedWithTheirAddressesAndDeleted()
    {
        // C1 belongs to AG2, so it must be missing from the list filtered on AG1 and present in
        // the unfiltered one.
        Post("api/Clienti", new Cliente { Codice = "C1", RagioneSociale = "Bar Sport", Agente = "AG2" });

        var add = CustomerForm();
        // The expected route ends in 0, the same ParameterID that later renders the unfiltered
        // customer list.
        Save(add, "clienti/0", ("Codice", "C2"), ("RagioneSociale", "Caffè Roma"), ("Localita", "Pavia"));
        var saved = Get<Cliente>("api/Clienti/C2");
        // The agent, price list, bank and courier were set only through the drop-downs, so this
        // checks that those choices were stored alongside the typed locality.
        Assert.Equal(("AG1", "L1", "BPV", "BRT", "Pavia"), (saved.Agente, saved.IDListino, saved.Banca, saved.Corriere, saved.Localita));

        var edit = Form<AddEditClientePage>("addeditcliente", "EDIT|C2");
        HasValue(edit, "RagioneSociale", "Caffè Roma");
        edit.PressButton("Indirizzi Spedizione");
        edit.Press("button[title=Aggiungi]");
        // Pressing Aggiungi on the address tab is expected to navigate to the new-address route
        // for customer C2.
        Eventually(() => Uri.EndsWith("addEditclienteindirizzo/NEW|C2|XXXX"));
        // Each address save is expected to return to C2's edit page; two addresses are stored so
        // that one can be edited and the other removed.
        Save(Form<AddEditIndirizzoPage>("addeditclienteindirizzo", "NEW|C2|XXXX"), "addeditcliente/EDIT|C2",
            ("CodiceIndirizzo", "1"), ("RagioneSociale", "Caffè Roma magazzino"), ("Localita", "Vigevano"));
        Save(Form<AddEditIndirizzoPage>("addeditclienteindirizzo", "NEW|C2|XXXX"), "addeditcliente/EDIT|C2",
            ("CodiceIndirizzo", "2"), ("RagioneSociale", "Caffè Roma bar"), ("Localita", "Voghera"));
        // The address is reopened by customer code plus CodiceIndirizzo 1.
        var address = Form<AddEditIndirizzoPage>("addeditclienteindirizzo", "EDIT|C2|1");
        HasValue(address, "Localita", "Vigevano");
        Save(address, "addeditcliente/EDIT|C2", ("Localita", "Mortara"));

        edit = Form<AddEditClientePage>("addeditcliente", "EDIT|C2");
        edit.PressButton("Indirizzi Spedizione");
        // Mortara shows the edit of address 1 took effect, since it replaced Vigevano, and Voghera
        // is the untouched second address.
        ShowsAll(edit, "Mortara", "Voghera");
        Remove(edit, "Voghera");
        // Returning to the Dati Anagrafici tab puts the customer's own fields back on screen
        // before Save fills the name.
        edit.PressButton("Dati Anagrafici");
        Save(edit, "clienti/0", ("RagioneSociale", "Caffè Roma srl"));
        var changed = Get<Cliente>("api/Clienti/C2");
        Assert.Equal("Caffè Roma srl", changed.RagioneSociale);
        // Only Mortara is left, so removing Voghera from the list deleted exactly one address.
        Assert.Equal(["Mortara"], changed.Indirizzi.Select(i => i.Localita));

        // With ParameterID set to AG1 the list holds only AG1's customers; with 0 it holds them
        // all.
        var ofAgent = Render<ClientiPage>(p => p.Add(x => x.ParameterID, "AG1"));
        ShowsAll(ofAgent, "Caffè Roma srl");
        Assert.DoesNotContain("Bar Sport", ofAgent.Markup);
        var list = Render<ClientiPage>(p => p.Add(x => x.ParameterID, "0"));
        ShowsAll(list, "Bar Sport", "Caffè Roma srl");
        Open(list, "Bar Sport", "addeditcliente/EDIT|C1");
        Remove(list, "Caffè Roma srl");
        // GetAll with ** returns every customer, so after C2 is removed only C1 remains.
        Assert.Equal(["C1"], Get<List<Cliente>>("api/Clienti/GetAll/**").Select(c => c.Codice));
    }

    [Fact]
    public void AnAgentUserSeesOnlyItsOwnCustomers()
    {
        // One customer per agent is stored before switching user, so the list can show just one of
        // them.
        Post("api/Clienti", new Cliente { Codice = "C1", RagioneSociale = "Bar Sport", Agente = "AG1" });
        Post("api/Clienti", new Cliente { Codice = "C2", RagioneSociale = "Caffè Roma", Agente = "AG2" });
        LogInAsAgent();
        // ParameterID 0 lists every customer for the user from the constructor, so hiding Caffè
        // Roma here comes from the agent login.
        var list = Render<ClientiPage>(p => p.Add(x => x.ParameterID, "0"));
        ShowsAll(list, "Bar Sport");
        Assert.DoesNotContain("Caffè Roma", list.Markup);
    }

    [Fact]
    public void CustomerFormRefusesAnEmptyNameOrATakenCodeAndAddressFormAnEmptyName()
    {
        Post("api/Clienti", new Cliente { Codice = "C1", RagioneSociale = "Bar Sport" });
        var add = CustomerForm();
        // Only the code is filled, so the blank name must be refused and the single stored
        // customer stays the only one.
        add.Set("input[name=Codice]", "C2");
        add.SubmitForm();
        add.WaitForAssertion(() => Assert.Contains("La ragione sociale non deve essere vuota", add.Markup));
        Assert.Single(Get<List<Cliente>>("api/Clienti/GetAll/**"));
        // Reusing C1 must fail with the insert error naming the rejected name, and the stored C1
        // must keep its old name, so a duplicate code never overwrites a record.
        add.Set("input[name=Codice]", "C1");
        add.Set("input[name=RagioneSociale]", "Bar Centrale");
        add.SubmitForm();
        add.WaitForAssertion(() => Assert.Contains("Errore immissione Cliente: Bar Centrale", add.Markup));
        Assert.Equal("Bar Sport", Get<Cliente>("api/Clienti/C1").RagioneSociale);

        // The address has a code but no name, and afterwards C1 has no addresses at all.
        var address = Form<AddEditIndirizzoPage>("addeditclienteindirizzo", "NEW|C1|XXXX");
        address.Set("input[name=CodiceIndirizzo]", "1");
        address.SubmitForm();
        address.WaitForAssertion(() => Assert.Contains("La ragione sociale non deve essere vuota", address.Markup));
        Assert.Empty(Get<List<ClienteIndirizzo>>("api/ClientiIndirizzi/GetByCliente/C1"));
    }

    [Fact]
    public void SuppliersAreListedAddedEditedAndDeleted()
    {
        Supplier("F1", "Caseificio Alpino");
        // The VAT number is compared as exact text, so its leading zero must survive the save.
        Save(Form<AddEditFornitorePage>("addeditfornitore", "NEW|XXX"), "fornitori",
            ("Codice", "F2"), ("RagioneSociale", "Latteria Sociale"), ("PartitaIVA", "01234567890"));
        Assert.Equal("01234567890", Get<Fornitore>("api/Fornitori/F2").PartitaIVA);

        var edit = Form<AddEditFornitorePage>("addeditfornitore", "EDIT|F2");
        HasValue(edit, "RagioneSociale", "Latteria Sociale");
        Save(edit, "fornitori", ("RagioneSociale", "Latteria Sociale Valtellina"));
        Assert.Equal("Latteria Sociale Valtellina", Get<Fornitore>("api/Fornitori/F2").RagioneSociale);

        var list = Render<FornitoriPage>();
        ShowsAll(list, "Caseificio Alpino", "Latteria Sociale Valtellina");
        Open(list, "Caseificio Alpino", "addeditfornitore/EDIT|F1");
        Remove(list, "Latteria Sociale Valtellina");
        Assert.Equal(["F1"], Get<List<Fornitore>>("api/Fornitori/GetAll/N").Select(f => f.Codice));
    }

    [Fact]
    public void SupplierFormRefusesAnEmptyCode()
    {
        var add = Form<AddEditFornitorePage>("addeditfornitore", "NEW|XXX");
        add.Set("input[name=RagioneSociale]", "Senza codice");
        add.SubmitForm();
        add.WaitForAssertion(() => Assert.Contains("Il codice non deve essere vuoto", add.Markup));
        Assert.Empty(Get<List<Fornitore>>("api/Fornitori/GetAll/N"));
    }

    [Fact]
    public void CouriersAreListedAddedEditedAndDeleted()
    {
        // The payment term must exist before the courier form can offer it; BRT also refers to it.
        Post("api/CondizioniPagamento", new CondizionePagamento { Codice = "RD", Descrizione = "Rimessa diretta", Tipo = "R", FineMese = "N", IVAPrimaScadenza = "N" });
        Post("api/Corrieri", new Corriere { Codice = "BRT", RagioneSociale = "Bartolini", Pagamento = "RD" });
        var add = Form<AddEditCorrierePage>("addeditcorriere", "NEW|XXX");
        // RD is chosen before saving because the form refuses a courier without a payment term, as
        // CourierFormRefusesAnEmptyPaymentTerm shows.
        Choose(add, "RD");
        Save(add, "corrieri", ("Codice", "SDA"), ("RagioneSociale", "SDA Express"), ("Localita", "Milano"));
        Assert.Equal(("RD", "Milano"), (Get<Corriere>("api/Corrieri/SDA").Pagamento, Get<Corriere>("api/Corrieri/SDA").Localita));

        var edit = Form<AddEditCorrierePage>("addeditcorriere", "EDIT|SDA");
        HasValue(edit, "RagioneSociale", "SDA Express");
        Save(edit, "corrieri", ("RagioneSociale", "SDA Express Courier"));
        Assert.Equal("SDA Express Courier", Get<Corriere>("api/Corrieri/SDA").RagioneSociale);

        // A code changed in the form does not overwrite the courier that has that code.
        var renamed = Form<AddEditCorrierePage>("addeditcorriere", "EDIT|SDA");
        HasValue(renamed, "RagioneSociale", "SDA Express Courier");
        // The code field is changed to BRT on SDA's edit form.
        renamed.Set("input[name=Codice]", "BRT");
        renamed.SubmitForm();
        // The expected text is the update error, not the insert error, and BRT keeps its own name
        // afterwards.
        renamed.WaitForAssertion(() => Assert.Contains("Errore aggiornamento Corriere", renamed.Markup));
        Assert.Equal("Bartolini", Get<Corriere>("api/Corrieri/BRT").RagioneSociale);

        var list = Render<CorrieriPage>();
        ShowsAll(list, "Bartolini", "SDA Express Courier");
        Open(list, "Bartolini", "addeditcorriere/EDIT|BRT");
        Remove(list, "SDA Express Courier");
        Assert.Equal(["BRT"], Get<List<Corriere>>("api/Corrieri").Select(c => c.Codice));
    }

    [Fact]
    public void CourierFormRefusesAnEmptyPaymentTerm()
    {
        // Code and name are filled but no payment term is chosen, so the save must be refused and
        // no courier stored.
        var add = Form<AddEditCorrierePage>("addeditcorriere", "NEW|XXX");
        add.Set("input[name=Codice]", "SDA");
        add.Set("input[name=RagioneSociale]", "SDA Express");
        add.SubmitForm();
        add.WaitForAssertion(() => Assert.Contains("Deve essere selezionato un Pagamento", add.Markup));
        Assert.Empty(Get<List<Corriere>>("api/Corrieri"));
    }

    [Fact]
    public void ArticlesAreFilteredBySupplierAddedEditedDeletedAndPrinted()
    {
        Supplier("F1", "Caseificio Alpino");
        Supplier("F2", "Latteria Sociale");
        // BITTO belongs to F1 and LATTE to F2, so filtering on F1 shows only the first.
        Article("BITTO", "Bitto DOP", "F1", 14.5m);
        Article("LATTE", "Latte intero", "F2");

        var list = Render<ArticoliPage>(p => p.Add(x => x.ParameterID, "F1"));
        ShowsAll(list, "Bitto DOP");
        Assert.DoesNotContain("Latte intero", list.Markup);
        // Aggiungi on a list filtered by F1 leads to an add form whose route carries F1, and the
        // saved article gets F1 as its supplier.
        list.Press("button[title=Aggiungi]");
        Eventually(() => Uri.EndsWith("addeditarticolo/NEW|F1|XXX"));

        var add = Form<AddEditArticoloPage>("addeditarticolo", "NEW|F1|XXX");
        // The price and discount inputs are found by placeholder and set before Save fills the
        // named fields.
        add.Set("input[placeholder='Prezzo Base']", "9.8");
        add.Set("input[placeholder='Sconto 1']", "10");
        Save(add, "articoli/F1", ("ID", "CASERA"), ("Descrizione", "Valtellina Casera"), ("IDUm1", "KG"), ("IDTipoIVA", "4"));
        var saved = Get<Articolo>("api/Articoli/CASERA");
        // IDUm2 comes back as KG although only IDUm1 was typed, so the second unit is expected to
        // follow the first.
        Assert.Equal(("F1", 9.8m, 10m, "KG"), (saved.Fornitore, saved.PrezzoBase, saved.ScontoBase1, saved.IDUm2));

        var edit = Form<AddEditArticoloPage>("addeditarticolo", "EDIT|F1|CASERA");
        HasValue(edit, "Descrizione", "Valtellina Casera");
        edit.Set("input[placeholder='Prezzo Base']", "10.2");
        Save(edit, "articoli/F1", ("Descrizione", "Valtellina Casera DOP"));
        Assert.Equal(("Valtellina Casera DOP", 10.2m), (Get<Articolo>("api/Articoli/CASERA").Descrizione, Get<Articolo>("api/Articoli/CASERA").PrezzoBase));

        // With ** the list starts unfiltered; choosing F1 and pressing Applica Filtro narrows it
        // to F1's two articles.
        list = Render<ArticoliPage>(p => p.Add(x => x.ParameterID, "**"));
        Choose(list, "F1");
        list.PressButton("Applica Filtro");
        ShowsAll(list, "Bitto DOP", "Valtellina Casera DOP");
        list.Press("button[title=Stampa]");
        // Printing is awaited through the recorded JavaScript calls, as the file is handed to
        // saveAsFile only once the report is built.
        Eventually(() => JSInterop.Invocations.Any(i => i.Identifier == "saveAsFile"));
        // Single also makes sure that one press produced exactly one saveAsFile call.
        var print = JSInterop.Invocations.Single(i => i.Identifier == "saveAsFile");
        Assert.Equal("Articoli.pdf", print.Arguments[0]);
        // The second argument is the file as Base64, and decoding it must give bytes that start
        // with the PDF header.
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(Convert.FromBase64String((string)print.Arguments[1]!)));

        Open(list, "Bitto DOP", "addeditarticolo/EDIT|F1|BITTO");
        Remove(list, "Valtellina Casera DOP");
        // The IDs are sorted before comparing, so the order returned by the API does not matter.
        Assert.Equal(["BITTO", "LATTE"], Get<List<Articolo>>("api/Articoli/GetAll/**").Select(a => a.ID).Order());
    }

    [Fact]
    public void ArticleFormRefusesAZeroPrice()
    {
        Supplier("F1", "Caseificio Alpino");
        // The price field is never set, so the form must refuse a price of zero and store nothing.
        var add = Form<AddEditArticoloPage>("addeditarticolo", "NEW|F1|XXX");
        add.Set("input[name=ID]", "CASERA");
        add.Set("input[name=Descrizione]", "Valtellina Casera");
        add.Set("input[name=IDUm1]", "KG");
        add.Set("input[name=IDTipoIVA]", "4");
        add.SubmitForm();
        add.WaitForAssertion(() => Assert.Contains("Digita un valore di Prezzo Base", add.Markup));
        Assert.Empty(Get<List<Articolo>>("api/Articoli/GetAll/**"));
    }

    [Fact]
    public void FreshArticlesAreLinkedToTheirArticleListedAddedEditedAndDeleted()
    {
        Supplier("F1", "Caseificio Alpino");
        Supplier("F2", "Latteria Sociale");
        Article("BITTO", "Bitto DOP", "F1");
        Article("CASERA", "Valtellina Casera", "F1");
        Article("LATTE", "Latte intero", "F2");
        // FB1 refers to BITTO of F1 and FL1 to LATTE of F2, so only FB1 belongs in F1's list.
        Post("api/ArticoliFresco", new ArticoloFresco { Codice = "FB1", Descrizione = "Bitto fresco", RifProdotto = "BITTO", Multiplo = 1 });
        Post("api/ArticoliFresco", new ArticoloFresco { Codice = "FL1", Descrizione = "Latte fresco", RifProdotto = "LATTE", Multiplo = 1 });

        var add = Form<AddEditArticoloFrescoPage>("addeditarticolofresco", "NEW|F1|XXX");
        // The reference field takes the article's description; choosing one copies it into
        // Descrizione, while the stored RifProdotto is the article ID CASERA.
        add.Set("input[placeholder='Riferimento Prodotto']", "Valtellina Casera");
        HasValue(add, "Descrizione", "Valtellina Casera");
        add.Set("input[placeholder='Pz. x Conf.']", "6");
        // The input with value D sets the operator, which comes back as D in the stored record.
        add.Set("input[value=D]", "D");
        Save(add, "articolifresco/F1", ("Codice", "FC1"), ("Descrizione", "Casera forma intera"));
        var saved = Get<ArticoloFresco>("api/ArticoliFresco/FC1");
        Assert.Equal(("CASERA", 6d, "D"), (saved.RifProdotto, saved.Multiplo, saved.Operatore));

        var edit = Form<AddEditArticoloFrescoPage>("addeditarticolofresco", "EDIT|F1|FC1");
        // The edit form shows the referenced article by its description, not by its ID.
        Assert.Equal("Valtellina Casera", edit.Find("input[placeholder='Riferimento Prodotto']").GetAttribute("value"));
        // Pointing the reference at Bitto DOP must change the stored RifProdotto to BITTO.
        edit.Set("input[placeholder='Riferimento Prodotto']", "Bitto DOP");
        Save(edit, "articolifresco/F1", ("Descrizione", "Bitto forma intera"));
        Assert.Equal(("BITTO", "Bitto forma intera"), (Get<ArticoloFresco>("api/ArticoliFresco/FC1").RifProdotto, Get<ArticoloFresco>("api/ArticoliFresco/FC1").Descrizione));

        var list = Render<ArticoliFrescoPage>(p => p.Add(x => x.ParameterID, "F1"));
        ShowsAll(list, "Bitto fresco", "Bitto forma intera");
        Assert.DoesNotContain("Latte fresco", list.Markup);
        Open(list, "Bitto fresco", "addeditarticolofresco/EDIT|F1|FB1");
        Remove(list, "Bitto forma intera");
        // An edit route with no fresh-article code opens a form with an empty Codice.
        HasValue(Form<AddEditArticoloFrescoPage>("addeditarticolofresco", "EDIT|F1"), "Codice", "");
        // Removing FC1 leaves both fixtures, including FL1, which the F1 list never showed.
        Assert.Equal(["FB1", "FL1"], Get<List<ArticoloFresco>>("api/ArticoliFresco/GetAll/**").Select(a => a.Codice).Order());
    }

    [Fact]
    public void FreshArticleFormRefusesAMissingArticle()
    {
        Supplier("F1", "Caseificio Alpino");
        // The piece count, code and description are filled but no article is referenced, so the
        // save must be refused.
        var add = Form<AddEditArticoloFrescoPage>("addeditarticolofresco", "NEW|F1|XXX");
        add.Set("input[placeholder='Pz. x Conf.']", "6");
        add.Set("input[name=Codice]", "FC1");
        add.Set("input[name=Descrizione]", "Casera forma intera");
        add.SubmitForm();
        add.WaitForAssertion(() => Assert.Contains("Il Riferimento Prodotto non deve essere vuoto", add.Markup));
        Assert.Empty(Get<List<ArticoloFresco>>("api/ArticoliFresco/GetAll/**"));
    }

    [Fact]
    public void ShoppingListArticlesAreListedAddedEditedAndDeleted()
    {
        Supplier("F1", "Caseificio Alpino");
        Article("BITTO", "Bitto DOP", "F1");
        Article("CASERA", "Valtellina Casera", "F1");
        // A shopping-list article is keyed by article ID and variant, the two parts of the GET
        // route used below.
        Post("api/ArticoliSpesa", new ArticoloSpesa { IDArticolo = "BITTO", Variante = "1KG", Descrizione = "Bitto al chilo", UM = "KG" });

        var add = Form<AddEditArticoloSpesaPage>("addeditarticolospesa", "NEW|XXX|VVV");
        add.Set("input[placeholder='Riferimento Prodotto']", "Valtellina Casera");
        HasValue(add, "Descrizione", "Valtellina Casera");
        // Choosing the article fills the description, which Save then replaces, along with the
        // variant that forms part of the key.
        Save(add, "articolispesa", ("Descrizione", "Casera mezza forma"), ("Variante", "MEZZA"));
        var saved = Get<ArticoloSpesa>("api/ArticoliSpesa/CASERA/MEZZA");
        // UM comes back as PZ, the unit the Article helper gave CASERA, although no unit was typed
        // in the form.
        Assert.Equal(("Casera mezza forma", "PZ"), (saved.Descrizione, saved.UM));

        var edit = Form<AddEditArticoloSpesaPage>("addeditarticolospesa", "EDIT|CASERA|MEZZA");
        HasValue(edit, "Descrizione", "Casera mezza forma");
        // Saving with no changes must leave the description as it was.
        Save(edit, "articolispesa");
        Assert.Equal("Casera mezza forma", Get<ArticoloSpesa>("api/ArticoliSpesa/CASERA/MEZZA").Descrizione);

        var list = Render<ArticoliSpesaPage>();
        ShowsAll(list, "Bitto al chilo", "Casera mezza forma");
        // The edit route opened from the list carries both the article ID and the variant.
        Open(list, "Bitto al chilo", "addeditarticolospesa/EDIT|BITTO|1KG");
        Remove(list, "Casera mezza forma");
        Assert.Equal(["BITTO"], Get<List<ArticoloSpesa>>("api/ArticoliSpesa/GetAll").Select(a => a.IDArticolo));
    }

    [Fact]
    public void ShoppingListArticleFormRefusesAnEmptyVariant()
    {
        Supplier("F1", "Caseificio Alpino");
        Article("CASERA", "Valtellina Casera", "F1");
        var add = Form<AddEditArticoloSpesaPage>("addeditarticolospesa", "NEW|XXX|VVV");
        // The article is chosen but the variant left empty, so the save must be refused and
        // nothing stored.
        add.Set("input[placeholder='Riferimento Prodotto']", "Valtellina Casera");
        add.SubmitForm();
        add.WaitForAssertion(() => Assert.Contains("la Variante non deve essere vuota", add.Markup));
        Assert.Empty(Get<List<ArticoloSpesa>>("api/ArticoliSpesa/GetAll"));
    }
}
