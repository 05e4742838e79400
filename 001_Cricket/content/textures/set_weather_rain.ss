<spritesheet name="weather_rain">
	<sprite name="weather_rain">
		<texture name=".\textures\weather_rain.png">
			<transparent>255,0,255</transparent>
		</texture>
		<animation name="base"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
	</sprite>
</spritesheet>
