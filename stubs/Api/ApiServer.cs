// Stand-in for the back-end API server: every route the app's HTTP services call, answered from the
// in-memory state. Every route but the card login needs the Bearer token of a login (401 without);
// a broken rule answers 400 and an unknown id 404, both with the ApiResponse error the app reads.
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;

namespace Api;

public static class ApiServer
{
    public const string DefaultUrl = "http://127.0.0.1:5080";
    private const string LoginRoute = "/v1/api/login/card";

    public static WebApplication Create(string url, string seedPath)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var state = State.Load(seedPath);
        builder.Services.AddSingleton(state);
        var app = builder.Build();

        // Handlers run one at a time against the state.
        IResult Locked(Func<IResult> handler)
        {
            lock (state) return handler();
        }

        app.Use(async (context, next) =>
        {
            var header = context.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ", StringComparison.Ordinal) ? header["Bearer ".Length..] : null;
            bool known;
            lock (state) known = token != null && state.Tokens.ContainsKey(token);
            if (context.Request.Path != LoginRoute && !known)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            await next();
        });

        app.MapPost(LoginRoute, (LoginByCardRequest request) => Locked(() =>
        {
            var user = state.Users.FirstOrDefault(u => u.Card.Equals(request.CardNumber, StringComparison.Ordinal));
            if (user is null) return Error(400, "Nieznana karta. Skontaktuj się z kierownikiem magazynu.");
            var token = Guid.NewGuid().ToString("N");
            state.Tokens[token] = user;
            return Ok(new UserLoginResponse { Id = user.Id, Login = user.Login, Token = token, ERPId = user.ErpId });
        }));

        app.MapGet("/v1/api/orders", () => Locked(() => Ok(state.Orders.Select(o => new OrderDto
        {
            Id = o.Id, Status = o.Status, Stan = o.Stan, DokIdm = o.DokIdm, DostawcaIdn = o.DostawcaIdn,
        }))));

        app.MapGet("/v1/api/orders/orderpositions/{orderId:int}", (int orderId) => Locked(() =>
        {
            var order = state.Orders.FirstOrDefault(o => o.Id == orderId);
            if (order is null) return Error(404, "Nie znaleziono zamówienia.");
            var booked = state.WorkPzs.Where(pz => pz.OrderId == orderId).SelectMany(pz => pz.Positions).ToList();
            return Ok(order.Lines.Select(l => new OrderPositionDto
            {
                Id = l.Id, WytworId = l.WytworId, WytworIdm = l.WytworIdm, WytworName = l.WytworName,
                KlasaWytworID = l.KlasaWytworID, JednostkaMiary = l.JednostkaMiary, Ilosc = l.Ilosc, IloscPotw = l.IloscPotw,
                Cena = l.Cena, CenaPotw = l.Cena, KwotaNetto = l.IloscPotw * l.Cena,
                IloscWorkPZ = booked.Any(p => p.ZamDosPozId == l.Id) ? booked.Where(p => p.ZamDosPozId == l.Id).Sum(p => p.Count) : null,
            }));
        }));

        app.MapGet("/v1/api/pz/order", (int orderId) => Locked(() =>
            Ok(state.WorkPzs.Where(pz => pz.OrderId == orderId).Select(ToDto))));

        app.MapGet("/v1/api/pz/workpz/{id:int}", (int id) => Locked(() =>
            state.WorkPzs.FirstOrDefault(pz => pz.Id == id) is { } pz ? Ok(ToDto(pz)) : Error(404, "Nie znaleziono PZ roboczej.")));

        app.MapGet("/v1/api/pz/positions/{workPzId:int}", (int workPzId) => Locked(() =>
        {
            var pz = state.WorkPzs.FirstOrDefault(p => p.Id == workPzId);
            if (pz is null) return Error(404, "Nie znaleziono PZ roboczej.");
            return Ok(pz.Positions.Select(p =>
            {
                var line = state.LineOf(pz, p);
                return new WorkPZPositionDto
                {
                    Id = p.Id, WorkPZId = pz.Id, ZamDostId = pz.OrderId, ZamDosPozId = p.ZamDosPozId, WytworId = line.WytworId,
                    Count = p.Count, WytworName = line.WytworName, WytworIdm = line.WytworIdm, NPD = line.Npd,
                    IsSaved = p.IsSaved, NumerPZP = p.NumerPZP,
                };
            }));
        }));

        app.MapPost("/v1/api/pz", (CreatePzRequest request) => Locked(() =>
        {
            if (state.Orders.All(o => o.Id != request.OrderId)) return Error(404, "Nie znaleziono zamówienia.");
            var pz = new WorkPz
            {
                Id = state.WorkPzs.Select(p => p.Id).DefaultIfEmpty().Max() + 1, OrderId = request.OrderId,
                UserId = request.UserId, CreationDate = DateTime.Now, State = WorkPZState.InWork,
            };
            pz.Numer = State.WorkPzNumber(pz);
            state.WorkPzs.Add(pz);
            return Ok();
        }));

        app.MapPost("/v1/api/pz/position/from-zamdostpos", (CreateWorkPzPositionRequest request) => Locked(() =>
        {
            var pz = state.WorkPzs.FirstOrDefault(p => p.Id == request.WorkPzId);
            if (pz is null) return Error(404, "Nie znaleziono PZ roboczej.");
            if (pz.State != WorkPZState.InWork) return Error(400, "PZ robocza nie jest w toku.");
            if (state.OrderOf(pz).Lines.All(l => l.Id != request.ZamDostPozId)) return Error(404, "Nie znaleziono pozycji zamówienia.");
            if (request.Quantity <= 0) return Error(400, "Ilość musi być większa od zera.");
            var id = state.NextPositionId();
            pz.Positions.Add(new Position
            {
                Id = id, ZamDosPozId = request.ZamDostPozId, Count = request.Quantity, NumerPZP = State.BatchNumber(id),
                MeltNumber = request.MeltNumber, IsSaved = false,
            });
            return Ok();
        }));

        app.MapDelete("/v1/api/pz/position/{id:int}", (int id) => Locked(() =>
        {
            if (state.FindPosition(id) is not var (pz, position)) return Error(404, "Nie znaleziono pozycji.");
            if (position.IsSaved) return Error(400, "Zapisanej pozycji nie można usunąć.");
            pz.Positions.Remove(position);
            return Ok();
        }));

        app.MapPut("/v1/api/pz/position", (UpdateWorkPZPositionByIdRequest request) => Locked(() =>
        {
            if (state.FindPosition(request.Id) is not var (_, position)) return Error(404, "Nie znaleziono pozycji.");
            position.IsSaved = true;
            return Ok();
        }));

        app.MapPut("/v1/api/pz/position/counter", (UpdateWorkPZPositionByIdRequest request) => Locked(() =>
        {
            if (state.FindPosition(request.Id) is not var (_, position)) return Error(404, "Nie znaleziono pozycji.");
            position.BarcodesPrinted++;
            return Ok();
        }));

        app.MapPut("/v1/api/pz", (UpdatePzStateRequest request) => Locked(() =>
        {
            var pz = state.WorkPzs.FirstOrDefault(p => p.Id == request.Id);
            if (pz is null) return Error(404, "Nie znaleziono PZ roboczej.");
            if (request.State == WorkPZState.SavedWork && pz.Positions.Any(p => !p.IsSaved))
                return Error(400, "Nie wszystkie pozycje są zapisane.");
            pz.State = request.State;
            pz.WzNumber = request.WzNumber;
            return Ok();
        }));

        app.MapPost("/v1/api/pz/delivery-document", (CreateDeliveryDocumentFromPzRequest request) => Locked(() =>
        {
            var pz = state.WorkPzs.FirstOrDefault(p => p.Id == request.PzId);
            if (pz is null) return Error(404, "Nie znaleziono PZ roboczej.");
            if (pz.State != WorkPZState.SavedWork) return Error(400, "Dokument PZ można wygenerować tylko z zapisanej PZ roboczej.");
            pz.State = WorkPZState.GeneratedInERP;
            pz.PzId = 9000 + pz.Id;
            pz.PzNumer = $"PZ/{request.DocumentDate:yyyy}/{pz.PzId:D4}";
            pz.Positions.ForEach(p => p.AvailableErp = p.Count);
            return Ok();
        }));

        app.MapGet("/v1/api/pz/position-details/{code}", (string code) => Locked(() =>
        {
            var found = state.WorkPzs.SelectMany(pz => pz.Positions
                    .Where(p => p.NumerPZP.Contains(code, StringComparison.OrdinalIgnoreCase))
                    .Select(p => Details(pz, p)))
                .ToList();
            return found.Count == 0 ? Error(404, "Nie znaleziono partii.") : Ok(found);
        }));

        app.MapGet("/v1/api/rw/jobs", () => Locked(() => Ok(state.Jobs)));
        app.MapGet("/v1/api/rw/workerrw", () => Locked(() => Ok(state.Workers)));
        app.MapGet("/v1/api/rw/pipe/classes", () => Locked(() => Ok(state.PipeClasses)));

        app.MapGet("/v1/api/rw/product/{pzpNumber}", (string pzpNumber) => Locked(() =>
        {
            if (state.FindBatch(pzpNumber) is not var (pz, position)) return Error(404, "Nie znaleziono partii.");
            var line = state.LineOf(pz, position);
            return Ok(new ProductDto
            {
                Id = position.Id, NumerPZP = position.NumerPZP, WytworId = line.WytworId, WytworIdm = line.WytworIdm,
                Nazwa = line.WytworName, NPD = line.Npd, Ilosc = position.Count, IloscERP = position.AvailableErp,
                Jm = line.JednostkaMiary, DokIdm = state.OrderOf(pz).DokIdm, KlasaWytworID = line.KlasaWytworID,
                IloscDostepnaERP = position.AvailableErp ?? 0, MeltNumber = position.MeltNumber,
            });
        }));

        app.MapGet("/v1/api/rw/product/is-pipe/{pzpNumber}", (string pzpNumber) => Locked(() =>
            state.FindBatch(pzpNumber) is var (pz, position)
                ? Ok(state.PipeClasses.Contains(state.LineOf(pz, position).KlasaWytworID))
                : Error(404, "Nie znaleziono partii.")));

        app.MapPost("/v1/api/rw/from-pzp", (CreateGoodsIssueFromPzPositionRequest request) => Locked(() =>
        {
            if (CheckIssue(state, request, out var batch, out var quantity) is { } error) return error;
            state.Rws.Add(new State.CreateRw(state.Rws.Count + 1, batch.NumerPZP, request.OrderId, request.WorkerId, quantity, request.MeltNumber, request.Annotation));
            return Ok();
        }));

        app.MapPost("/v1/api/rw/goods-issue", (CreateGoodsIssueFromPzPositionRequest request) => Locked(() =>
        {
            if (CheckIssue(state, request, out var batch, out var quantity) is { } error) return error;
            var issue = new GoodsIssue
            {
                Id = state.GoodsIssues.Count + 1, Batch = batch, Quantity = quantity, JobId = request.OrderId, WorkerId = request.WorkerId,
            };
            state.GoodsIssues.Add(issue);
            return Ok(issue.Id);
        }));

        app.MapPost("/v1/api/rw/dispatch", (DispatchRwDocumentRequest request) => Locked(() =>
        {
            var issue = state.GoodsIssues.FirstOrDefault(g => g.Id == request.DocumentId);
            if (issue is null) return Error(404, "Nie znaleziono dokumentu.");
            issue.Dispatched = true;
            return Ok();
        }));

        app.MapPost("/v1/api/rw/goods-issue/submit", (SubmitGoodsIssueRequest request) => Locked(() =>
        {
            var issue = state.GoodsIssues.FirstOrDefault(g => g.Id == request.DocumentId);
            if (issue is null) return Error(404, "Nie znaleziono dokumentu.");
            if (!issue.Dispatched) return Error(400, "Dokument nie został wydany.");
            if (issue.Submitted) return Error(400, "Dokument został już zatwierdzony.");
            if (issue.Quantity > (issue.Batch.AvailableErp ?? 0)) return Error(400, "Ilość przekracza dostępną w ERP.");
            issue.Batch.AvailableErp -= issue.Quantity;
            issue.Submitted = true;
            return Ok(issue.Id);
        }));

        return app;

        WorkPZDto ToDto(WorkPz pz) => new()
        {
            Id = pz.Id, OrderId = pz.OrderId, Numer = pz.Numer!, CreationDate = pz.CreationDate, UserId = pz.UserId,
            PZId = pz.PzId, PZNumer = pz.PzNumer, State = pz.State, WZNumber = pz.WzNumber,
        };

        WorkPzPositionDetailsDto Details(WorkPz pz, Position p)
        {
            var line = state.LineOf(pz, p);
            return new WorkPzPositionDetailsDto
            {
                Id = p.Id, WytworName = line.WytworName, WytworIdm = line.WytworIdm, NPD = line.Npd, Count = p.Count,
                WZNumber = pz.WzNumber, ZamDostId = pz.OrderId, PzId = pz.Id, PzNumber = pz.PzNumer ?? pz.Numer!,
                ZamDostIdm = state.OrderOf(pz).DokIdm, MeltNumber = p.MeltNumber, NumberPZP = p.NumerPZP, Quantity = p.Count,
                QuantityConfirmed = p.AvailableErp is null ? null : p.Count, QuantityAvailableErp = p.AvailableErp,
            };
        }
    }

    /// <summary>
    /// The rules shared by the RW steps: a known job, worker and batch, the batch in the ERP, and a
    /// quantity above zero and within what the ERP has; none (a pipe) means all of it.
    /// </summary>
    private static IResult? CheckIssue(State state, CreateGoodsIssueFromPzPositionRequest request, out Position batch, out decimal quantity)
    {
        batch = null!;
        quantity = 0;
        if (state.Jobs.All(j => j.Id != request.OrderId)) return Error(404, "Nie znaleziono zlecenia.");
        if (state.Workers.All(w => w.WorkerId != request.WorkerId)) return Error(404, "Nie znaleziono pracownika.");
        if (state.FindBatch(request.PzpNumber) is not var (_, position)) return Error(404, "Nie znaleziono partii.");
        batch = position;
        var available = position.AvailableErp ?? 0;
        quantity = request.Quantity ?? available;
        if (available <= 0) return Error(400, "Partia nie jest dostępna w ERP.");
        if (quantity <= 0) return Error(400, "Ilość musi być większa od zera.");
        if (quantity > available) return Error(400, $"Ilość przekracza dostępną w ERP ({available}).");
        return null;
    }


    private static IResult Ok() => Results.Json(new ApiResponse { IsSuccess = true });

    private static IResult Ok<T>(T data) => Results.Json(new ApiResponse<T> { IsSuccess = true, Data = data });

    private static IResult Error(int status, string detail)
        => Results.Json(new ApiResponse { IsSuccess = false, Error = new ApiExceptionResponse(detail) }, statusCode: status);
}
