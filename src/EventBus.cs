public class EventBus
{
}
