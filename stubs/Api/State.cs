// Stand-in for the back-end API server: its in-memory state, seeded from seed.json.
using System.Text.Json;
using System.Text.Json.Serialization;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;

namespace Api;

public sealed class User
{
    public int Id { get; set; }
    public string Login { get; set; } = "";
    public string Card { get; set; } = "";
    public int? ErpId { get; set; }
}

public sealed class Order
{
    public int Id { get; set; }
    public string DokIdm { get; set; } = "";
    public string DostawcaIdn { get; set; } = "";
    public int Status { get; set; }
    public int Stan { get; set; }
    public List<OrderLine> Lines { get; set; } = [];
}

public sealed class OrderLine
{
    public int Id { get; set; }
    public int WytworId { get; set; }
    public string WytworIdm { get; set; } = "";
    public string WytworName { get; set; } = "";
    public int KlasaWytworID { get; set; }
    public string JednostkaMiary { get; set; } = "";
    public decimal Ilosc { get; set; }
    public decimal IloscPotw { get; set; }
    public decimal Cena { get; set; }
    public string Npd { get; set; } = "";
}

public sealed class WorkPz
{
    public int Id { get; set; }
    public int OrderId { get; set; }
    public int? UserId { get; set; }
    public string? Numer { get; set; }
    public DateTime CreationDate { get; set; }
    public WorkPZState State { get; set; }
    public string? WzNumber { get; set; }
    public int? PzId { get; set; }
    public string? PzNumer { get; set; }
    public List<Position> Positions { get; set; } = [];
}

public sealed class Position
{
    public int Id { get; set; }
    public int ZamDosPozId { get; set; }
    public decimal Count { get; set; }
    public string NumerPZP { get; set; } = "";
    public string? MeltNumber { get; set; }
    public bool IsSaved { get; set; }
    public int BarcodesPrinted { get; set; }

    /// <summary>
    /// What the ERP has of this batch; null until the PZ document exists in the ERP.
    /// </summary>
    public decimal? AvailableErp { get; set; }
}

public sealed class GoodsIssue
{
    public int Id { get; set; }
    public required Position Batch { get; init; }
    public decimal Quantity { get; init; }
    public int JobId { get; init; }
    public int WorkerId { get; init; }
    public bool Dispatched { get; set; }
    public bool Submitted { get; set; }
}

public sealed class State
{
    public List<User> Users { get; set; } = [];
    public List<Order> Orders { get; set; } = [];
    public List<WorkPz> WorkPzs { get; set; } = [];
    public List<int> PipeClasses { get; set; } = [];
    public List<JobDto> Jobs { get; set; } = [];
    public List<WorkerRwDto> Workers { get; set; } = [];

    [JsonIgnore] public Dictionary<string, User> Tokens { get; } = new();
    [JsonIgnore] public List<GoodsIssue> GoodsIssues { get; } = [];
    [JsonIgnore] public List<CreateRw> Rws { get; } = [];

    public sealed record CreateRw(int Id, string PzpNumber, int JobId, int WorkerId, decimal Quantity, string? MeltNumber, string? Annotation);

    public static State Load(string path)
    {
        var options = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };
        var state = JsonSerializer.Deserialize<State>(File.ReadAllText(path), options)!;
        foreach (var pz in state.WorkPzs)
        {
            pz.Numer ??= WorkPzNumber(pz);
            if (pz.State == WorkPZState.GeneratedInERP)
            {
                pz.Positions.ForEach(p => p.AvailableErp ??= p.Count);
            }
        }
        return state;
    }

    public static string WorkPzNumber(WorkPz pz) => $"PZR/{pz.CreationDate:yyyy}/{pz.Id:D4}";

    public static string BatchNumber(int positionId) => $"PZP{positionId:D9}";

    public int NextPositionId() => WorkPzs.SelectMany(p => p.Positions).Select(p => p.Id).DefaultIfEmpty().Max() + 1;

    public Order OrderOf(WorkPz pz) => Orders.First(o => o.Id == pz.OrderId);

    public OrderLine LineOf(WorkPz pz, Position position) => OrderOf(pz).Lines.First(l => l.Id == position.ZamDosPozId);

    public (WorkPz Pz, Position Position)? FindPosition(int id) => Find(p => p.Id == id);

    public (WorkPz Pz, Position Position)? FindBatch(string pzpNumber)
        => Find(p => p.NumerPZP.Equals(pzpNumber, StringComparison.OrdinalIgnoreCase));

    private (WorkPz Pz, Position Position)? Find(Func<Position, bool> match)
        => WorkPzs.SelectMany(pz => pz.Positions.Where(match).Select(p => ((WorkPz, Position)?)(pz, p))).FirstOrDefault();
}
