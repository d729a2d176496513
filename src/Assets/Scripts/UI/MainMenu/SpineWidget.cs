// prefarbWidget for the Spine (skeleton) views of the heroes: the view draws at the widget's depth.
public class SpineWidget : prefarbWidget
{
}
