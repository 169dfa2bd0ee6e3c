namespace Shop;

interface

type
  TCustomer = public class
  public
    // TODO: keep the customer's orders
    method Name: String;
  end;

implementation

method TCustomer.Name: String;
begin
  result := 'Ann';
end;

end.
