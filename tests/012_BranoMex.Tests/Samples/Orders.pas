namespace Shop;

interface

type
  TOrder = class;
  EOrderError = public class(Exception);
  TOrderLine = public record
    Qty: Integer;
  end;

  TOrder = public class
  private
    fTotal: Integer;
  public
    method Add(amount: Integer);
    property Total: Integer read fTotal;
    event Changed: EventHandler;
  end;

implementation

method TOrder.Add(amount: Integer);
begin
  fTotal := fTotal + amount;
end;

end.
