namespace Broken;

interface

type
  TCounter = public class
  public
    method Next: Integer;
  end;

implementation

method TCounter.Next: Integer;
begin
  result := ;
end;

end.
